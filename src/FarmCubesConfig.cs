/*
 * Lazily created singleton exposing fixed, read-only configuration: a page URL, a page id string,
 * an origin level node of 28 and a target level node of 1.
 */
using UnityEngine;

public class FarmCubesConfig
{
	private static FarmCubesConfig inst;
	private string facebokUrl = "https://www.facebook.com/example.page";
	private string facebookId = "fb://page/000000000000000";
	private int originLevelNode = 28;
	private int targetLevelNode = 1;

	public string FacebookUrl {
		get {
			return facebokUrl;
		}
	}

	public string FacebookId {
		get {
			return facebookId;
		}
	}

	public int OriginLevelNode {
		get {
			return originLevelNode;
		}
	}

	public int TargetlevelNode {
		get {
			return targetLevelNode;
		}
	}

	public static FarmCubesConfig GetInstance() {
		if (inst == null) {
			inst = new FarmCubesConfig();
		}
		return inst;
	}
}
