/*
 * Lists every achievement as a grid of buttons, plus two Google Play buttons for the achievements
 * and leaderboards screens. BuildGUI builds the grid and subscribes Recreate to achievement
 * updates. The first update rebuilds the grid once and unsubscribes, and removed tells CloseGUI
 * whether unsubscribing is still needed.
 */
using UnityEngine;

public class AchievmentsPopup : PopupBase {
	public Object buttonPrefab;

	
	public TextMesh titleText;

	public Transform parent;

	public Transform scrollGag;

	private bool removed = false;

    public override void BuildGUI() {
        Configure();
        GooglePlayManager.ActionAchievementUpdated += Recreate;
        
        // 0
        CreateButton("Android/ach_button", new Vector3(0f, transform.position.y + 5f, 0f));
        
        // 1
        CreateButton("Android/lb_button", new Vector3(0f, transform.position.y + 5f, 0f));
    }
    
    void Recreate(GP_AchievementResult result) {
        GooglePlayManager.ActionAchievementUpdated -= Recreate;
        removed = true;
        // The buttons already under parent give way to the fresh ones Configure instantiates.
        foreach (Transform child in parent) {
            if (child.GetComponent<AchievmentButton>()) {
                Destroy(child.gameObject);
            }
        }
        Configure();
    }

	protected override void CloseGUI () {
		if (!removed)
		{
			GooglePlayManager.ActionAchievementUpdated -= Recreate;
		}
	}

	void Configure() {
		AchievementDescription[] _allAchievments = SingleScript<AchManager>.instance.allAchievments;

		titleText.text = LocaleManager.GetText ("Achievements.title") + ": " +  SingleScript<AchManager>.instance.doneAchievements.Length + "/" + _allAchievments.Length;


		// Buttons go five per row, 70 units apart and centred on x. For i = 7 the column is 2, so
		// x = 70*(2-2) = 0, and the integer division (2-7)/5 = -1 puts z at -70+100 = 30, one row
		// below the first row at 100.
		int countInRow = 5;
        float step = 70f;
        for(int i=0; i<_allAchievments.Length; i++) {
			 GameObject button = (GameObject)Instantiate(buttonPrefab);
            button.GetComponent<AchievmentButton>().Configure(_allAchievments[i]);
			button.transform.parent = parent;
            button.transform.localPosition = new Vector3(step*((i%countInRow)-(countInRow-1)*0.5f), 0f, (i%countInRow-i)/countInRow*step+100);
            button.transform.localEulerAngles = new Vector3(270f, 180f, 0f);

			if (i == _allAchievments.Length - 1)
			{
				// The scroll marker sits 100 units further along z from the last button, so it
				// follows the end of the grid.
				scrollGag.position = button.transform.position + new Vector3(0f, 0f, 100f);
			}
        }
    }

    void CreateButton(string path, Vector3 pos) {
        GameObject button = (GameObject)Instantiate(Resources.Load(path), pos, Quaternion.Euler(270f, 180f, 0f));
        // The button is parented under the popup's first child, and this popup is its target so
        // its presses call methods here.
        button.transform.parent = transform.GetChild(0);
        button.GetComponent<GolButton>().target = gameObject;
	}


    void OnAch() {
        // Without a network a fail popup is shown; when not connected to Google Play the sign-in
        // popup opens instead of the native screen.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
            return;
        }
		if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) {
            PopupManager.instance.ShowPopup(PopupTypes.G_PLUS);
			
		} else if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING) {
			SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
		}
	}
    
	void OnLb () {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
            return;
        }
		if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) {
            PopupManager.instance.ShowPopup(PopupTypes.G_PLUS);
			
		} else if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING) {
			SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
		}
	}

    void OnBack() {
        PopupManager.instance.HidePopup(this);
    }
}
