/*
 * Exercises single components on objects built by hand. It covers the Kddi licence check with its
 * error plane and exit button, driven by pointer input, and the FPS counter's label under forced
 * frame lengths and hardware values. It also covers SimplePlane's mesh in two orientations and the
 * package check against the stub's list of installed packages.
 */
using UnityEngine;
using Xunit;

public class ComponentTests : GameTest
{
	/// <summary>A Kddi object with its licence error plane: the error text and the exit button with its text and lit body.</summary>
	static Kddi MakeKddi(string name, out GameObject button)
	{
		Kddi kddi = new GameObject(name).AddComponent<Kddi>();
		kddi.licenseErrorPlane = new GameObject("LicenseErrorPlane");
		kddi.licenseErrorPlane.SetActive(false);
		new GameObject("ErrorText").AddComponent<TextMesh>().transform.parent = kddi.licenseErrorPlane.transform;
		button = new GameObject("OneButton");
		button.transform.parent = kddi.licenseErrorPlane.transform;
		// The box is 3 wide and 1 high around y -2, so the pointer tests below use y -2 to be over
		// the button and y 2 to be off it.
		button.transform.position = new Vector3(0f, -2f, 0f);
		button.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 1f);
		button.AddComponent<KddiExitButton>();
		new GameObject("OKText").AddComponent<TextMesh>().transform.parent = button.transform;
		GameObject lit = new GameObject("button_body_ON");
		lit.transform.parent = button.transform;
		lit.SetActive(false);
		return kddi;
	}

	static string Text(GameObject go, string path)
	{
		return go.transform.Find(path).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void KddiLicenceCheckIsRefusedAndTheExitButtonQuits()
	{
		GameObject button;
		Kddi kddi = MakeKddi("Kddi", out button);
		Assert.False(kddi.IsLicenseCheckFinished());

		// The service is called with the object's name, the "Kddi" given above.
		KddiLicenseService.CheckLicense("Kddi");
		Assert.True(kddi.IsLicenseCheckFinished());
		Assert.False(kddi.IsLicenseCheckSuccess());
		kddi.ShowError();
		Assert.True(kddi.licenseErrorPlane.activeSelf);
		Assert.Equal("Licence check failed: market app disconnect.(AL-98)", Text(kddi.licenseErrorPlane, "ErrorText"));
		Assert.Equal("Close", Text(button, "OKText"));

		// The pointer over the button lights it, away from it darkens it; released on it, the app quits.
		GameObject lit = button.transform.Find("button_body_ON").gameObject;
		Input.mousePosition = new Vector3(1f, -2f, -5f);
		EngineLoop.Frame();
		Assert.True(lit.activeSelf);
		Input.mousePosition = new Vector3(1f, 2f, -5f);
		EngineLoop.Frame();
		Assert.False(lit.activeSelf);
		Input.mousePosition = new Vector3(-1f, -2f, -5f);
		Input.mousePressed = true;
		EngineLoop.Frame();
		Assert.True(lit.activeSelf);
		Assert.False(Application.quitRequested);
		Input.mousePressed = false;
		EngineLoop.Frame();
		Assert.True(Application.quitRequested);

		// An answer that does not parse ends the wait too, and the generic message shows.
		GameObject other;
		Kddi broken = MakeKddi("Kddi2", out other);
		// The reply is sent straight to the object rather than through the service; the engine
		// loop records exactly one exception from it, and the list is cleared.
		broken.gameObject.SendMessage("OnResponse", "<html>502 Bad Gateway</html>");
		Assert.Single(EngineLoop.exceptions);
		EngineLoop.exceptions.Clear();
		Assert.True(broken.IsLicenseCheckFinished());
		Assert.False(broken.IsLicenseCheckSuccess());
		broken.ShowError();
		Assert.Equal("The licence check failed. The application will close.", Text(broken.licenseErrorPlane, "ErrorText"));
	}

	[Fact]
	public void FpsCounterShowsTheAveragedRateTheFillrateLevelAndTheResolution()
	{
		// SystemInfo and Time are static, so their values are saved here and restored in the
		// finally block.
		int fillrate = SystemInfo.graphicsPixelFillrate, shader = SystemInfo.graphicsShaderLevel;
		int memory = SystemInfo.graphicsMemorySize, cores = SystemInfo.processorCount;
		float frameLength = Time.frameLength;
		try
		{
			// No reported fill rate: shader level 25 gives 2000, four cores and 1 GB double it twice.
			SystemInfo.graphicsPixelFillrate = -1;
			SystemInfo.graphicsShaderLevel = 25;
			SystemInfo.processorCount = 4;
			SystemInfo.graphicsMemorySize = 1024;
			new GameObject("FPS").AddComponent<FPSCounter>();

			// One frame at 4 fps and two at 8 fps fill the half second: their mean rate is 6.67.
			Time.frameLength = 0.25f;
			EngineLoop.Frame();
			Time.frameLength = 0.125f;
			EngineLoop.Frame();
			// After 0.25 + 0.125 = 0.375 s the half second is not yet full. The label therefore
			// has no rate, only an empty first line ahead of the fill rate.
			Assert.Equal(new[] { "\nFillrate 8000\nRes 960" }, GUI.labels);
			EngineLoop.Frame();
			Assert.Equal(new[] { "FPS : 6.67\nFillrate 8000\nRes 960" }, GUI.labels);
		}
		finally
		{
			SystemInfo.graphicsPixelFillrate = fillrate;
			SystemInfo.graphicsShaderLevel = shader;
			SystemInfo.graphicsMemorySize = memory;
			SystemInfo.processorCount = cores;
			Time.frameLength = frameLength;
		}
	}

	/// <summary>
	/// The fields are set inside BuildScene so they are in place when SimplePlane builds its mesh
	/// on Awake, and the mesh is then read back from the MeshFilter.
	/// </summary>
	static Mesh BuildPlane(SimplePlane.Finding orientation, bool normals)
	{
		SimplePlane plane = null;
		EngineLoop.BuildScene(() =>
		{
			plane = new GameObject("Plane").AddComponent<SimplePlane>();
			plane.XSize = 10f;
			plane.YSize = 4f;
			plane.Orientation = orientation;
			plane.textureShifts = new SimplePlane.Shifts { leftShift = 0.25f, rightShift = 0.5f, topShift = 0.125f, bottomShift = -0.25f };
			plane.needNormals = normals;
		});
		return plane.GetComponent<MeshFilter>().sharedMesh;
	}

	[Fact]
	public void SimplePlaneBuildsItsCentredMeshOnAwake()
	{
		Mesh flat = BuildPlane(SimplePlane.Finding.ZX, true);
		// XSize 10 and YSize 4 give a plane centred on the origin, ±5 on x and ±2 on the second
		// axis: z for ZX, y for XY.
		Assert.Equal(new[] { new Vector3(-5f, 0f, -2f), new Vector3(-5f, 0f, 2f), new Vector3(5f, 0f, 2f), new Vector3(5f, 0f, -2f) }, flat.vertices);
		// u runs from -0.25 to 0.5, and v from 0.25 up to 0.875, which is 1 minus the top shift of
		// 0.125.
		Assert.Equal(new[] { new Vector2(-0.25f, 0.25f), new Vector2(-0.25f, 0.875f), new Vector2(0.5f, 0.875f), new Vector2(0.5f, 0.25f) }, flat.uv);
		// Two triangles share the diagonal from vertex 0 to vertex 2.
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, flat.triangles);
		Assert.Equal(new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up }, flat.normals);

		Mesh standing = BuildPlane(SimplePlane.Finding.XY, false);
		Assert.Equal(new[] { new Vector3(-5f, -2f, 0f), new Vector3(-5f, 2f, 0f), new Vector3(5f, 2f, 0f), new Vector3(5f, -2f, 0f) }, standing.vertices);
		// Without needNormals the mesh gets no normals at all.
		Assert.Empty(standing.normals);
	}

	[Fact]
	public void IsPackageAppPresentFindsAListedPackage()
	{
		Assert.False(SysCommon.IsPackageAppPresent("com.facebook.katana"));
		AndroidJavaClass.installedPackages.Add("com.twitter.android");
		AndroidJavaClass.installedPackages.Add("com.facebook.katana");
		Assert.True(SysCommon.IsPackageAppPresent("com.facebook.katana"));
		// Only an exact package name counts; a prefix of a listed name is not found.
		Assert.False(SysCommon.IsPackageAppPresent("com.facebook"));
	}
}
