using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Loads a level's stored solution: its beams and its objects, from the level's scheme file
/// Resources/Solutions/Level_{world}_{level} (numbered from 1). A scheme holds beam elements with
/// their points and object elements with their type, position and facing. A level without a
/// scheme has an empty solution.
/// </summary>
public static class SolutionEditor {
	private const string SCHEME_PATH = "Solutions/";

	public static BeamContainer[] LoadBeamScheme(int world, int level) {
		List<BeamContainer> result = new List<BeamContainer>();
		XElement scheme = LoadScheme(world, level);
		if (scheme != null) {
			foreach (XElement beam in scheme.Elements("beam")) {
				List<Vector3> points = new List<Vector3>();
				foreach (XElement point in beam.Elements("point")) {
					points.Add(ReadVector(point, "x", "y", "z"));
				}
				result.Add(new BeamContainer { shapes = points.ToArray() });
			}
		}
		return result.ToArray();
	}

	public static FuncObjectContainer[] LoadObjScheme(int world, int level) {
		List<FuncObjectContainer> result = new List<FuncObjectContainer>();
		XElement scheme = LoadScheme(world, level);
		if (scheme != null) {
			foreach (XElement obj in scheme.Elements("object")) {
				result.Add(new FuncObjectContainer {
					objectType = (string)obj.Attribute("type"),
					position = ReadVector(obj, "x", "y", "z"),
					forvard = ReadVector(obj, "fx", "fy", "fz")
				});
			}
		}
		return result.ToArray();
	}

	private static XElement LoadScheme(int world, int level) {
		TextAsset asset = Resources.Load(SCHEME_PATH + ValuesConverter.LevelName(world + 1, level + 1)) as TextAsset;
		return asset == null ? null : XDocument.Parse(asset.text).Root;
	}

	private static Vector3 ReadVector(XElement element, string x, string y, string z) {
		return new Vector3(ReadFloat(element, x), ReadFloat(element, y), ReadFloat(element, z));
	}

	private static float ReadFloat(XElement element, string name) {
		XAttribute attribute = element.Attribute(name);
		return attribute == null ? 0f : float.Parse(attribute.Value, CultureInfo.InvariantCulture);
	}
}
