/*
 * Fills an achievement bubble: it loads the texture named after the achievement from Resources,
 * sets the localized title, and then stretches the bubble mesh sideways to 1.2 times the title's
 * rendered width.
 */
using UnityEngine;

public class AchievmentsGUI : CustomBehaviour {
    public TextMesh title;
    public MeshFilter bubleMesh;
    public Material material;

    private readonly float yScale = 0.7f;
    
    public void Setup(string name) {
        material.SetTexture("_MainTex", Resources.Load("Textures/Ach/" + name) as Texture);
        title.text = LocaleManager.GetText(name + ".title");
        float xScale = title.GetComponent<Renderer>().bounds.size.x / bubleMesh.sharedMesh.bounds.size.x * 1.2f;
        bubleMesh.transform.localScale = new Vector3(xScale, yScale, 1);
    }
}
