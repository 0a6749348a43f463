/*
 * Plays the first-launch cutscene. Awake and Start check the same first-launch flag: the star
 * arrays are only allocated when it is set, and BreakStars relies on them. Each star starts at one
 * of the bud's star places, small, rotated and wrapped in a halo. About 4.3 s later every star
 * flies along a curved path back to where it was placed in the scene, and its halo then shrinks
 * away. When the last star's halo is gone, WakeUp brings back the bud, GUI, tutorial and input. On
 * later launches the cutscene objects are destroyed and the tutorial starts at once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Класс отвечает за первую катсцену: полет звезд.
/// </summary>
public class CSFirstLevel : CustomBehaviour 
{
	public StarController[]	stars;
	public BudObject		bud;

	public GameObject 		budCS;
	public TutorialSetBase	tutor;

	private Halo[]			_starHalo;
	private Vector3[]		_oldStarPos;

	/// <summary>
	/// Множитель скорости звезд.
	/// </summary>
	private const float		FLIGHT_SPEED_FACTOR = 0.5f;
	
	void Awake()
	{
		if (PlayerProfile.isFirstLaunch)
		{
			bud.gameObject.SetActive(false);

			_oldStarPos = new Vector3[stars.Length];

			_starHalo = new Halo[stars.Length];

			GameGUI.instance.gameObject.SetActive(false);
		}
	}

	void Start () 
	{
		if (PlayerProfile.isFirstLaunch)
		{
			for(int i = 0; i < stars.Length; i++)
			{
				// The star's scene position is kept as its flight destination before the star is
				// moved onto the bud.
				_oldStarPos[i] = stars[i].transform.position;
				stars[i].transform.position = bud.starPlaces[i].position;
				// Starts at 0.55; BreakStars adds up to 0.45 × factor, so the scale reaches 1 when
				// the star arrives.
				stars[i].transform.localScale = Vector3.one * 0.55f;
				stars[i].transform.rotation = Quaternion.Euler(0, BudObject.FIN_STAR_ROT[i], 0);
				stars[i].animModel.stopPlaying();
				_starHalo[i] = new Halo()
				{
					haloNode = new RectangularRenderNode(stars[i].transform.position),
					dyingSpeed = 200,
					haloCurSize = 150
				};
				_starHalo[i].haloNode.SetSize(_starHalo[i].haloCurSize);
			}
			// The break-out starts about 0.17 s after the sound switch, which stops the looping
			// LastBud sound and plays BudOff.
			StartCoroutine(DefferedRun(4.3333f, StartBreakStars));
			StartCoroutine(DefferedRun(4.1667f, DefferedSound));

			SoundManager.PlaySound(this, "LastBud", true);
		}
		else
		{
			Destroy(gameObject);
			Destroy(budCS);
			tutor.Activate();
			InputManager.instance.SetEnable(true);
		}
	}
	
	private void WakeUp()
	{
		InputManager.instance.SetEnable(true);
		bud.gameObject.SetActive(true);
		budCS.SetActive(false);
		GameGUI.instance.gameObject.SetActive(true);
		tutor.Activate();
	}

	private void DefferedSound()
	{
		SoundManager.StopSound(this, "LastBud", true);
		SoundManager.PlaySound("BudOff", false);
	}

	private void StartBreakStars()
	{
		for(int i = 0; i < stars.Length; i++)
		{
			StartCoroutine(BreakStars(i));
		}
	}

	private IEnumerator DefferedRun(float delay, System.Action func)
	{
		yield return new WaitForSeconds(delay);
		func();
	}

	private IEnumerator DyingHalo(Halo halo, System.Action finalFunc)
	{
		while (true)
		{
			// A halo starting at 150 and shrinking by 200 per second is gone after about 0.75 s;
			// it is set to exactly 0 before the optional action runs.
			halo.haloCurSize -= halo.dyingSpeed * Time.deltaTime;
			if (halo.haloCurSize < 0)
			{
				halo.haloNode.SetSize(0);
				if(finalFunc!=null)
				{
					finalFunc();
				}
				yield break;
			}
			else
			{
				halo.haloNode.SetSize(halo.haloCurSize);
			}
			yield return null;
		}
	}
	
	private IEnumerator BreakStars(int index)
	{
		Transform starTransform = stars[index].transform;

		Vector3 startPos = starTransform.position;
		// mainDir runs from the bud place to the scene position; dist is the straight-line length
		// of the flight.
		Vector3 mainDir = _oldStarPos[index] - startPos;
		float dist = mainDir.magnitude;
		mainDir = mainDir.normalized;

		// Speed is proportional to distance, so every star takes the same time. The first leg is
		// about 0.707 × dist long, and at 0.5 × dist per second that takes about 1.41 s.
		float speed = dist * FLIGHT_SPEED_FACTOR;

		// Control point: the midpoint of the flight, pushed sideways by half the distance. The
		// offset is perpendicular to mainDir in the horizontal plane, because it comes from a
		// cross product with down.
		Vector3 helpPoint = startPos + mainDir * dist * 0.5f;
		helpPoint += Vector3.Cross(mainDir, -Vector3.up).normalized * dist * 0.5f;

		Vector3 firstDir = helpPoint - startPos;
		float firstDist = firstDir.magnitude;
		firstDir = firstDir.normalized;

		Vector3 secondDir = _oldStarPos[index] - helpPoint;
		float secondDist = secondDir.magnitude;
		secondDir = secondDir.normalized;

		Vector3 firstPos = startPos;
		Vector3 secondPos = helpPoint;

		// Skips one frame before moving.
		yield return null;
		float scaleLength = 0.45f;
		float rotLength = BudObject.FIN_STAR_ROT[index];
		while(true)
		{
			firstPos += firstDir * speed * Time.deltaTime;

			// The path is a quadratic curve built as nested interpolations. factor is progress
			// along the first leg, the same fraction is taken along the second leg, and the star
			// sits at that fraction between the two points.
			float factor = (firstPos - startPos).magnitude / firstDist;

			secondPos = helpPoint + secondDir * (secondDist * factor);

			Vector3 curveDir = secondPos - firstPos;
			float curveDist = curveDir.magnitude;
			curveDir = curveDir.normalized;

			starTransform.position = firstPos + curveDir * (curveDist * factor);

			float curScale = scaleLength * factor + 0.55f;
			starTransform.localScale = Vector3.one * curScale;

			// The Y rotation unwinds from its start value at factor 0 down to 0 at factor 1.
			float curRot = rotLength - rotLength * factor;
			starTransform.rotation = Quaternion.Euler(0, curRot ,0);

			_starHalo[index].haloNode.SetPosition(starTransform.position);

			// factor is not clamped, so the loop ends once the star is farther than dist from its
			// start, then snaps it to the exact destination with unit scale and no rotation.
			if((starTransform.position - startPos).magnitude > dist)
			{
				starTransform.position = _oldStarPos[index];
				starTransform.localScale = Vector3.one;
				starTransform.rotation = Quaternion.identity;
				_starHalo[index].haloNode.SetPosition(starTransform.position);
				stars[index].animModel.playClip("idle");
				// Because all flights last the same time, the last star's halo gets WakeUp as its
				// finishing action; the other halos get none.
				if(index == stars.Length - 1)
				{
					StartCoroutine(DyingHalo(_starHalo[index], WakeUp));
				}
				else
				{
					StartCoroutine(DyingHalo(_starHalo[index], null));
				}
				break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Per-star halo state: the render node plus its current size and shrink rate, changed in place
	/// by DyingHalo.
	/// </summary>
	private class Halo
	{
		public RectangularRenderNode	haloNode;
		public float 					dyingSpeed;
		public float 					haloCurSize;
	}
}
