/*
 * Loads a world-1 lightmap named after this GameObject. OnAnimEnded puts it on the first world
 * material, swaps the cutscene model for the main one and plays a sound.
 */
using UnityEngine;

public class CSOpenHelper : CustomBehaviour
{
	public GameObject 		ModelCS;
	public GameObject 		ModelMain;
	public AnimationProxy	anim;
	
	private Texture 		_texture;

	void Start()
	{
		_texture = Resources.Load("Textures/Shadows/w1/" + name) as Texture;
	}

	public void OnAnimEnded()
	{
		ResourcesManager.instance.worldMaterials[0].SetTexture("_LightMap", _texture);
		ModelMain.SetActive(true);
		ModelCS.SetActive(false);
		SoundManager.PlaySound("BudOff", false);
	}
}
