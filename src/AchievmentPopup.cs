/*
 * Fills the achievement detail popup from the dictionary AchievmentButton builds. ParseArgs
 * chooses the earned or locked look by whether an "Earned" key exists, and in every case removes
 * the sharing widgets.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievmentPopup : PopupBase {
	public TextMesh achievmentTitle;
	public TextMesh achievmentDesc;
	public TextMesh progressText;
	public TextMesh shareText;
	public GameObject achievmentIcon;
	public MeshRenderer mRenderer;
	public GameObject facebookButton;
	public GameObject twitterButton;
	public GameObject levelsButton;

    string _achievmentId;

	public override void ParseArgs(Dictionary<string,string> args) {
		// "Name" must be present; it keys both the locale texts and the icon texture path.
		_achievmentId = args["Name"];
		achievmentTitle.text = LocaleManager.GetText(_achievmentId+".title");
		achievmentDesc.text = LocaleManager.GetText(_achievmentId+".desc");

		if(args.ContainsKey("Earned")) {	//Open
			achievmentIcon.transform.Find("achievement_icon").gameObject.SetActive(true);
			
			mRenderer.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			mRenderer.sharedMaterial.SetTexture("_MainTex", Resources.Load("Textures/Ach/" + _achievmentId) as Texture);

			progressText.text = string.Empty;
		}
		else {								//Close
			if(_achievmentId == "AchMegaScore") 
				levelsButton.SetActive(true);

			achievmentIcon.transform.Find("achievement_icon_?").gameObject.SetActive(true);

            // Only achievements that AchManager reports through IsAchievementCum show a count:
            // Progress "3" and Required "10" give the localized word followed by ": 3/10".
            if(SingleScript<AchManager>.instance.IsAchievementCum(_achievmentId))
                progressText.text = LocaleManager.GetText("Progress")+": "+args["Progress"]+'/'+args["Required"];
            else
                progressText.text = string.Empty;
		}

		Destroy(facebookButton);
		Destroy(twitterButton);
		Destroy(shareText.gameObject);
	}

	void OnLevels() {
        // The levels popup opens on top and leaves this one in the stack beneath it.
        PopupManager.instance.ShowPopup(PopupTypes.LEVELS);
	}

    void OnBack() {
        PopupManager.instance.HidePopup(this);
    }
}
