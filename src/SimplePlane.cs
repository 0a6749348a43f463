using UnityEngine;

/// <summary>
/// Позволяет задать количество куб. единиц по X и Z или по X и Y.
/// Позволяет получить требуемую развертку объекта.
/// Позволяет получить требуемые нормали.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("Lightless/Simple Plane")]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SimplePlane : MonoBehaviour
{
	/// <summary>
	/// XY builds the plane in the local XY plane; ZX lays it flat, with YSize used as the Z extent.
	/// </summary>
	public enum Finding { XY, ZX }

	/// <summary>
	/// Each shift is subtracted from the matching UV edge, so a positive shift slides that edge of
	/// the texture window toward lower coordinates.
	/// </summary>
	[System.Serializable]
	public class Shifts
	{
		public float 	leftShift;
		public float 	rightShift;
		public float 	topShift;
		public float 	bottomShift;
	}

	public float 	 	XSize;
	public float 	 	YSize;
	public Finding 		Orientation;
	public Shifts 		textureShifts;
	public bool 		needNormals;
	
	private void Awake()
	{
		// Assigning to .mesh in edit mode as well (ExecuteInEditMode) creates a new Mesh on each
		// Awake.
		GetComponent<MeshFilter>().mesh = CreateMesh();
	}

	/// <summary>
	/// Создает развертку объекта/
	/// </summary>
	/// <returns>Объект типа Mesh.</returns>
	private Mesh CreateMesh()
	{
		var size = new Vector2(XSize, YSize); // физический размер объекта
		var mappingRect = Rect.MinMaxRect(0, 0, 1, 1); // координаты текстурной развертки объекта
		// Half the size, so subtracting it centres the plane on the pivot: a 10 x 4 plane ends up
		// spanning -5..5 and -2..2.
		var offset = Vector3.Scale(new Vector2(0.5f, 0.5f), size); // вектор смещения объекта (он должен быть отцентирован)
		Vector3[] vertices;
	
		if (Orientation == Finding.XY)
		{
			vertices =  new Vector3[]
			{
				new Vector3(0,			0, 		0)
				,new Vector3(0, 		size.y, 0)
				,new Vector3(size.x, 	size.y, 0) 
				,new Vector3(size.x, 	0, 		0)
			};
		}
		else
		{
			vertices =  new Vector3[]
			{
				new Vector3(0,			0, 		 0)
				,new Vector3(0, 		0, 		size.y)
				,new Vector3(size.x, 	0, 		size.y) 
				,new Vector3(size.x, 	0, 		0)
			};
			// For ZX the second size component goes to Z, so the Y part of the offset is moved to
			// Z and Y is left at zero.
			offset.Set(offset.x, 0, offset.y);
		}

		for (int i = 0; i < vertices.Length; i++) // отцентриовать объект
		{
			vertices[i] -= offset;
		}

		// V is flipped through 1 - y, so vertex 0 (the bottom-left) gets V = 0 before shifts and
		// vertex 1 (the top-left) gets V = 1.
		Vector2[] uv = new[]{ // координаты нужной текстурной развертки
			new Vector2(
				mappingRect.xMin - textureShifts.leftShift, 
				1 - mappingRect.yMax - textureShifts.bottomShift
			),

			new Vector2(
				mappingRect.xMin - textureShifts.leftShift, 
				1 - mappingRect.yMin - textureShifts.topShift
			),

			new Vector2(
				mappingRect.xMax - textureShifts.rightShift, 
				1 - mappingRect.yMin - textureShifts.topShift
			),

			new Vector2(
				mappingRect.xMax - textureShifts.rightShift, 
				1 - mappingRect.yMax - textureShifts.bottomShift
			)
		};

		// Two triangles share the 0-2 diagonal; the winding order of the corners decides which
		// side faces the camera.
		int[] triangles = new[]{ 0, 1, 2, 0, 2, 3 };

		Mesh mesh = new Mesh(){
			vertices = vertices,
			uv = uv,
			triangles = triangles
		};
		// Without normals, lit shaders get no usable normal data; unlit planes can skip the cost.
		if (needNormals)
			mesh.RecalculateNormals();
		return mesh;
	}
}
