// Stand-in for the carrier's licence SDK (the host's side of the Kddi licence check), not the
// SDK itself. The carrier's market can't be had here, so the check always refuses: the SDK
// answers by calling OnResponse(json) by name on the object holding the Kddi script, with a
// refusal. Nothing makes the check succeed.
using UnityEngine;

public static class KddiLicenseService
{
	/// <summary>The answer, always: the carrier's market app is not connected (ALML_MARKET_APP_DISCONNECT).</summary>
	public const string Refusal = "{\"isResponsed\":true,\"resultCode\":-98,\"accountStatus\":-1,\"apassStatus\":-1,\"lifelogStatus\":-1,\"userMessage\":\"\",\"log\":\"market app not connected\"}";

	/// <summary>Runs the check for the app and answers the named object, as the SDK sends to a game object by name.</summary>
	public static void CheckLicense(string receiver)
	{
		GameObject go = GameObject.Find(receiver);
		if (go != null)
		{
			go.SendMessage("OnResponse", Refusal);
		}
	}
}
