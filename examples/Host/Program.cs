// The host's part of the start: Unity would load the first scene; this builds its objects (the
// Preloader with the fields it reads, the achievement manager with its HUD, the resources
// manager with its materials, the solution manager), runs frames until the Preloader has loaded
// the next scene, and prints the loading text and the scene chosen. PLAYERPREFS_FILE names the
// saved progress.
using System;
using UnityEngine;

public static class Program
{
	public static Preloader preloader;

	/// <summary>Registers the first scene and asks for it, as the player starts the game.</summary>
	public static void StartFirstScene()
	{
		EngineLoop.RegisterScene("Preloader", () =>
		{
			GameObject go = new GameObject("Preloader");
			preloader = go.AddComponent<Preloader>();
			preloader.loadingPlane = new GameObject("LoadingPlane");
			preloader.loadingPlane.SetActive(false);
			preloader.loadingText = new GameObject("LoadingText").AddComponent<TextMesh>();
			preloader.loadingText.transform.parent = preloader.loadingPlane.transform;
			preloader.fadeRenderer = new GameObject("Fade").AddComponent<MeshRenderer>();
			preloader.logoRenderer = new GameObject("Logo").AddComponent<MeshRenderer>();

			GameObject managers = new GameObject("Managers");
			AchManager ach = managers.AddComponent<AchManager>();
			GameObject hud = new GameObject("AchievmentHud");
			hud.transform.parent = managers.transform;
			hud.SetActive(false);
			ach.achievmentGui = hud.AddComponent<AchievmentsGUI>();
			ach.achievmentGui.title = new GameObject("Title").AddComponent<TextMesh>();
			ach.achievmentGui.title.transform.parent = hud.transform;
			ach.achievmentGui.bubleMesh = new GameObject("Bubble").AddComponent<MeshFilter>();
			ach.achievmentGui.bubleMesh.transform.parent = hud.transform;
			ach.achievmentGui.bubleMesh.mesh.vertices = new[] { new Vector3(-1f, -1f, 0f), new Vector3(1f, 1f, 0f) };
			ach.achievmentGui.material = new Material();

			ResourcesManager resources = managers.AddComponent<ResourcesManager>();
			resources.worldMaterials = new Material[6];
			for (int i = 0; i < resources.worldMaterials.Length; i++)
			{
				resources.worldMaterials[i] = new Material();
			}
			resources.levelObjectMaterials = new[] { new Material() };
			managers.AddComponent<SolutionManager>();
			UnityEngine.Object.DontDestroyOnLoad(managers);
		});
		Application.LoadLevel("Preloader");
	}

	public static int Main()
	{
		StartFirstScene();
		if (!EngineLoop.RunUntil(() => Application.loadedLevelName != null && Application.loadedLevelName != "Preloader"))
		{
			Console.WriteLine("The Preloader chose no scene.");
			return 1;
		}
		Console.WriteLine("Loading text: " + preloader.loadingText.text);
		Console.WriteLine("Scene chosen: " + Application.loadedLevelName);
		return EngineLoop.exceptions.Count == 0 ? 0 : 1;
	}
}
