/*
 * Exit button that shows its button_body_ON child while hovered and quits the application when
 * clicked.
 */
using UnityEngine;

public class KddiExitButton : MonoBehaviour
{
	private void OnMouseEnter()
	{
		base.transform.Find("button_body_ON").gameObject.SetActive(true);
	}

	private void OnMouseExit()
	{
		base.transform.Find("button_body_ON").gameObject.SetActive(false);
	}

	private void OnMouseUpAsButton()
	{
		Application.Quit();
	}
}
