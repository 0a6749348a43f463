/*
 * Holds the license-check state for an Android storefront and shows its error screen. OnResponse
 * takes a JSON string, marks the check finished and parses it into KddiResponse, and
 * IsLicenseCheckSuccess, GetLicenseCheckResponse and GetErrorMsg then read that response.
 * AdsReward drives an Android Java reward class through AndroidJavaClass with one of two Ads
 * settings. Awake stores the component in the static instance so other code can reach it.
 */
using System;
using UnityEngine;

public class Kddi : MonoBehaviour
{
	private void Awake()
	{
		// A later Awake overwrites the reference, so the last component to wake is the one other
		// code sees.
		Kddi.instance = this;
	}

	private void Start()
	{
	}

	public void ShowEngagementAds()
	{
	}

	private void GreeRewardInit()
	{
		this.AdsReward(this.Supership);
	}

	private void EngagementRewardInit()
	{
		this.AdsReward(this.Engagement);
	}

	/// <summary>
	/// Calls setAppInfo with the site id, key and true, then sendAction with the current Unity
	/// activity, the campaign id, the advertisement kind and CALLBACK_URL.
	/// </summary>
	private void AdsReward(Kddi.Ads ads)
	{
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("net.gree.reward.sdk.GreeAdsReward"))
		{
			androidJavaClass.CallStatic("setAppInfo", new object[]
			{
				ads.siteId,
				ads.siteKey,
				true
			});
			AndroidJavaClass androidJavaClass2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject @static = androidJavaClass2.GetStatic<AndroidJavaObject>("currentActivity");
			bool flag = androidJavaClass.CallStatic<bool>("sendAction", new object[]
			{
				@static,
				ads.campainId,
				ads.advertisement,
				Kddi.CALLBACK_URL
			});
		}
	}

	private void OnResponse(string json)
	{
		// The flag is set before parsing, so IsLicenseCheckFinished reports true even if the JSON
		// fails to parse.
		this._licenseCheckingFinished = true;
		this._responce = JsonUtility.FromJson<Kddi.KddiResponse>(json);
		Debug.Log("License check response:\n" + json);
	}

	public bool IsLicenseCheckFinished()
	{
		return this._licenseCheckingFinished;
	}

	public bool IsLicenseCheckSuccess()
	{
		// Success needs both a result code of 0 and an apass status of 1; a missing response
		// counts as failure.
		return this._responce != null && this._responce.resultCode == 0 && this._responce.apassStatus == 1;
	}

	public Kddi.KddiResponse GetLicenseCheckResponse()
	{
		return this._responce;
	}

	public void ShowError()
	{
		// Transform.Find returns null for a missing child, so the plane must contain ErrorText and
		// OneButton with OKText under it, or the following lines throw.
		this.licenseErrorPlane.SetActive(true);
		Transform transform = this.licenseErrorPlane.transform;
		Transform transform2 = transform.Find("OneButton");
		TextMesh component = transform.Find("ErrorText").GetComponent<TextMesh>();
		TextMesh component2 = transform2.Find("OKText").GetComponent<TextMesh>();
		component2.text = LocaleManager.GetText("kddi_close");
		component.text = this.GetErrorMsg();
	}

	private string GetErrorMsg()
	{
		// With no response yet, the generic exit message is returned without a code suffix.
		if (this._responce == null)
		{
			return LocaleManager.GetText("kddi_error_exit");
		}
		string text = string.Empty;
		// Result codes map to locale keys; codes not listed, including 0 and -10, fall through to
		// kddi_error_exit.
		switch (this._responce.resultCode)
		{
		case -99:
			text = "kddi_error_ALML_APPLICATION_ERROR";
			break;
		case -98:
			text = "kddi_error_ALML_MARKET_APP_DISCONNECT";
			break;
		case -93:
			text = "kddi_error_ALML_DISABLED_AUIDSETTING";
			break;
		case -91:
			text = "kddi_error_ALML_OVER_CREDIT_LIMIT";
			break;
		case -90:
			text = "kddi_error_ALML_PC_RELATION_ERROR";
			break;
		case -40:
			text = "kddi_error_ALML_AUONE_TOKEN_NOT_SETUP";
			break;
		case -27:
			text = "kddi_error_ALML_ITEM_SETTING_EXCLUDED";
			break;
		case -24:
			text = "kddi_error_ALML_ITEM_NOT_REGISTERED";
			break;
		case -20:
			text = "kddi_error_ALML_ITEM_BUY_CANCEL";
			break;
		case -14:
			text = "kddi_error_ALML_APPLI_NOT_REGISTERED";
			break;
		case -13:
			text = "kddi_error_ALML_NOT_JOINED";
			break;
		case -11:
			text = "kddi_error_ALML_ALREADY_JOINED";
			break;
		case -9:
			text = "kddi_error_ALML_CAPTCHA_ERROR";
			break;
		case -8:
			text = "kddi_error_ALML_INPUT_ERROR";
			break;
		case -7:
			text = "kddi_error_ALML_ILLEGAL_ACCESS";
			break;
		case -6:
			text = "kddi_error_ALML_NEED_VERSION_UP";
			break;
		case -5:
			text = "kddi_error_ALML_UPDATING";
			break;
		case -4:
			text = "kddi_error_ALML_AUTH_ERROR";
			break;
		case -3:
			text = "kddi_error_ALML_SERVER_MAINTENANCE";
			break;
		case -2:
			text = "kddi_error_ALML_SERVER_ERROR";
			break;
		case -1:
			text = "kddi_error_ALML_CONNECT_ERROR";
			break;
		default:
			text = "kddi_error_exit";
			break;
		}
		// A 0 result code means the call itself worked, so the apass status picks the message: 0
		// and 2 get their own keys, and any other status, such as 1, keeps kddi_error_exit.
		if (this._responce.resultCode == 0)
		{
			int apassStatus = this._responce.apassStatus;
			if (apassStatus != 0)
			{
				if (apassStatus == 2)
				{
					text = "kddi_error_ALML_APASS_STATUS_NOT_JOINED";
				}
			}
			else
			{
				text = "kddi_error_ALML_APASS_STATUS_NOT_APASS_APPLI";
			}
		}
		// Example: result code -4 gives the localized kddi_error_ALML_AUTH_ERROR text followed by
		// (AL-4).
		return LocaleManager.GetText(text) + "(AL" + this._responce.resultCode.ToString() + ")";
	}

	public static Kddi instance;

	private const string VALDATE_PUBLIC_KEY_STR = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCHBVA7m66ak/M9xGoG21pl4RMYCFO8Dsu JAJp4gOHlZ+YIgEkNkYTb+r+llDUD1jjizWq1OLTYaQ1Yj04tQ71neQ1wdwvduSP+CJDPjtSpwJFtCxcQ SleXMdMB5BJHeVtjtUnBYmKE34bP35NVEgs5LAFAIO9s6iuV/i7qkM+zTwIDAQAB";

	private const string RELEASE_PUBLIC_KEY_STR = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDFH6u/RekOuxDxnNGcTwFPIHPPoHLum6QgHXFZwv4me6QjnKOcfK5LqjUkO9W0jeRN0H4+1suD4TCcC8cDpBUiSEClNUPE36DrYcwT1WFfjyR+CCc7iQ1Pm7xFzxxwC+FiQrVLtpFb3hpQCW+DBxGOMHSTaqLxiOCgwiVnFoUHlQIDAQAB";

	private const bool USE_SANDBOX = true;

	private const string CALLBACK_URL = "examplegame://greereward";

	/// <summary>
	/// Some codes share values, such as -40 for ALML_AUONE_TOKEN_NOT_SETUP and
	/// ALML_AU_TOKEN_NOT_SETUP, and -1 for ALML_CONNECT_ERROR and ALML_MARKET_APP_NOTHING, so a
	/// value alone cannot tell them apart.
	/// </summary>
	public const int ALML_SUCCESS = 0;

	public const int ALML_CONNECT_ERROR = -1;

	public const int ALML_SERVER_ERROR = -2;

	public const int ALML_SERVER_MAINTENANCE = -3;

	public const int ALML_AUTH_ERROR = -4;

	public const int ALML_UPDATING = -5;

	public const int ALML_NEED_VERSION_UP = -6;

	public const int ALML_ILLEGAL_ACCESS = -7;

	public const int ALML_INPUT_ERROR = -8;

	public const int ALML_CAPTCHA_ERROR = -9;

	public const int ALML_PC_RELATION_ERROR = -90;

	public const int ALML_OVER_CREDIT_LIMIT = -91;

	public const int ALML_UNSUPPORTED_API = -92;

	public const int ALML_DISABLED_AUIDSETTING = -93;

	public const int ALML_JOIN_CANCEL = -10;

	public const int ALML_ALREADY_JOINED = -11;

	public const int ALML_RESIGN_CANCEL = -12;

	public const int ALML_NOT_JOINED = -13;

	public const int ALML_APPLI_NOT_REGISTERED = -14;

	public const int ALML_ITEM_BUY_CANCEL = -20;

	public const int ALML_ALREADY_BOUGHT = -21;

	public const int ALML_ITEM_USE_CANCEL = -22;

	public const int ALML_ITEM_NOT_UPDATE = -23;

	public const int ALML_ITEM_NOT_REGISTERED = -24;

	public const int ALML_ITEM_STATUS_INVALID = -25;

	public const int ALML_ITEM_UPDATE_EXCLUDED = -26;

	public const int ALML_ITEM_SETTING_EXCLUDED = -27;

	public const int ALML_ITEM_MISMATCH_COUNT = -28;

	public const int ALML_EZNUMBER_GET_CANCEL = -30;

	public const int ALML_EZNUMBER_GET_ERROR = -31;

	public const int ALML_AUONE_TOKEN_NOT_SETUP = -40;

	public const int ALML_AUONE_TOKEN_GET_ERROR = -41;

	public const int ALML_AU_TOKEN_NOT_SETUP = -40;

	public const int ALML_AU_TOKEN_GET_ERROR = -41;

	public const int ALML_OPENID_NOT_SETUP = -42;

	public const int ALML_OPENID_GET_ERROR = -43;

	public const int ALML_EZNO_NOT_SETUP = -45;

	public const int ALML_EZNO_GET_ERROR = -46;

	public const int ALML_AUTH_TOKEN_NOT_SETUP = -48;

	public const int ALML_AUTH_TOKEN_GET_ERROR = -49;

	public const int ALML_AUONE_MARKET_NOT_INSTALLED = -54;

	public const int ALML_PERMISSION_UNDEFINED = -56;

	public const int ALML_CP_ERROR = -57;

	public const int ALML_MARKET_APP_DISCONNECT = -98;

	public const int ALML_APPLICATION_ERROR = -99;

	public const int ALML_MARKET_APP_NOTHING = -1;

	public const int ALML_PERMISSION_ERROR = -2;

	/// <summary>
	/// Account status values, separate from result codes although they reuse 0, 1, 2 and -1.
	/// </summary>
	public const int ALML_STATUS_NOT_ACCOUNT_APPLI = 0;

	public const int ALML_STATUS_JOINED = 1;

	public const int ALML_STATUS_NOT_JOINED = 2;

	public const int ALML_STATUS_ERROR = -1;

	/// <summary>
	/// Apass status values read by IsLicenseCheckSuccess and GetErrorMsg; 1 is the only status that
	/// passes the check.
	/// </summary>
	public const int ALML_APASS_STATUS_NOT_APASS_APPLI = 0;

	public const int ALML_APASS_STATUS_JOINED = 1;

	public const int ALML_APASS_STATUS_NOT_JOINED = 2;

	public const int ALML_APASS_STATUS_ERROR = -1;

	public const int ALML_LOG_STATUS_NOT_APASS_APPLI = 0;

	public const int ALML_LOG_STATUS_LICENSE = 1;

	public const int ALML_LOG_STATUS_NOT_LICENSE = 2;

	public const int ALML_LOG_STATUS_ERROR = -1;

	public const int ALML_ITEM_VALID = 1;

	public const int ALML_ITEM_INVALID = 9;

	public const int ALML_ITEM_UNSPECIFIED = 0;

	public GameObject licenseErrorPlane;

	/// <summary>
	/// Set by OnResponse and never reset.
	/// </summary>
	private bool _licenseCheckingFinished;

	private Kddi.KddiResponse _responce;

	private readonly Kddi.Ads Supership = new Kddi.Ads
	{
		siteId = "YOUR_SITE_ID",
		siteKey = "YOUR_SITE_KEY",
		campainId = "YOUR_CAMPAIGN_ID",
		advertisement = "install"
	};

	private readonly Kddi.Ads Engagement = new Kddi.Ads
	{
		siteId = "YOUR_SITE_ID",
		siteKey = "YOUR_SITE_KEY",
		campainId = "YOUR_CAMPAIGN_ID",
		advertisement = "install"
	};

	/// <summary>
	/// Field names must match the JSON keys, since JsonUtility fills public fields by name.
	/// </summary>
	[Serializable]
	public class KddiResponse
	{
		public bool isResponsed;

		public int resultCode;

		public int accountStatus;

		public int apassStatus;

		public int lifelogStatus;

		public string userMessage;

		public string log;
	}

	/// <summary>
	/// Settings passed to AdsReward: site id and key go to setAppInfo, campaign id and
	/// advertisement kind go to sendAction.
	/// </summary>
	private struct Ads
	{
		public string siteId;

		public string siteKey;

		public string campainId;

		public string advertisement;
	}
}
