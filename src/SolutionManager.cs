/*
 * Builds a solution overlay for a level on the "Ghost" layer: spline ribbons for beam paths and
 * rectangles for functional objects, read from SolutionEditor by world and level. The plane prefab
 * and ghost beam material load when a level starts from another scene and are released when a
 * level is left. Enable toggles that plane and the scene's "SolutionCamera". Every scene start
 * resets the created flag, so CreateSolution builds at most once per scene.
 */
using UnityEngine;

public class SolutionManager : SingleScript<SolutionManager> {

    const float BEAM_WIDTH = 27f;
    const float PLANE_SIZE = 100f;
    const float PLANE_SIZE_CONSTR = 160f;
    const float PLANE_HEIGHT = 100f;
    const float BEAM_HEIGHT = 100f;

    GameObject _solutionPlane;
    Material _beamMaterial;
    const string _solutionLayer = "Ghost";
    bool _isCreated;

    GameObject _camera;

    void Awake() {
        InitialiseInstance();
        SceneLoader.StartScene_Event += SceneLoadedHandler;
    }

    public void CreateSolution(int world, int level) {
        // Later calls in the same scene do nothing; building relies on _beamMaterial loaded by the
        // scene handler.
        if (!_isCreated) {
            BeamContainer[] beams = SolutionEditor.LoadBeamScheme(world, level);
            FuncObjectContainer[] objs = SolutionEditor.LoadObjScheme(world, level);
            for (int i = 0; i < beams.Length; i++) {
                BeamContainer curContainer = beams[i];
                SplineRenderNode renderNode = new SplineRenderNode(curContainer.shapes, _beamMaterial, BEAM_WIDTH, PLANE_HEIGHT, 1f);
                renderNode.gameObject.layer = LayerMask.NameToLayer(_solutionLayer);
            }
            for (int i = 0; i < objs.Length; i++) {
                FuncObjectContainer curObj = objs[i];
                RectangularRenderNode rectNode = new RectangularRenderNode(curObj.position, Resources.Load("Materials/Solution/" + curObj.objectType) as Material, BEAM_HEIGHT);
                // Objects whose type contains "CONSTRUCTION" or "CRYSTAL" get 160-unit planes, all
                // others 100.
                float planeSize = curObj.objectType.Contains("CONSTRUCTION") || curObj.objectType.Contains("CRYSTAL") ? PLANE_SIZE_CONSTR : PLANE_SIZE;
                // Each rectangle is lowered by 5 units.
                rectNode.gameObject.transform.Translate(0, -5, 0);
                rectNode.SetSize(planeSize);
                rectNode.SetDirection(curObj.forvard);
                rectNode.gameObject.layer = LayerMask.NameToLayer(_solutionLayer);
            }
            _isCreated = true;
        }
    }

    public void Enable(bool status) {
        _solutionPlane.SetActive(status);
        // The camera is looked up lazily and cached; the cache is cleared at each scene start so
        // it is searched again.
        if (_camera == null) _camera = GameObject.Find("SolutionCamera");
        if (_camera != null) {
            _camera.SetActive(status);
        }
    }

    void SceneLoadedHandler(SceneType scene, SceneType prev) {
        if (scene == SceneType.LEVEL) {
            if (prev != SceneType.LEVEL) {
                // Placed at height 270 and parented under this object.
                _solutionPlane = Instantiate(Resources.Load("Prefabs/SolutionPlane"), new Vector3(0, 270, 0), Quaternion.identity) as GameObject;
                _solutionPlane.transform.parent = this.transform;
                _beamMaterial = Resources.Load("Materials/BeamGhost") as Material;
            }
        }
        else {
            if (prev == SceneType.LEVEL) {
                // Unparented and dropped when leaving a level for any other scene.
                _solutionPlane.transform.parent = null;
                _solutionPlane = null;
                _beamMaterial = null;
            }
        }
        _camera = null;
        _isCreated = false;
    }
}
