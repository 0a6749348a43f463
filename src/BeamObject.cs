/*
 * A beam segment that casts a ray from a local origin along a local direction, tracks which
 * receiver it currently hits, and draws itself with a beam, a halo and an end halo. Beams are made
 * through CreateBeam or CreateCopy, which clone the player's beam prefab, run Setup and parent the
 * clone under a shared "Beams" object. Act only sets a flag, and the ray is cast and the graphics
 * rebuilt in the next LateUpdate, at most once per frame. Hit changes reach receivers through
 * OnRecieveBeam, OnMoveBeam and OnLostBeam, and reflected beams are linked to this one through
 * SetRelations.
 */
using System;
using UnityEngine;

public class BeamObject : CustomBehaviour
{
	public BeamColor Colour { get; private set; }

	public BeamIntensity Intensity { get; private set; }

	public BeamType RayType { get; private set; }

	public RaycastHit currentHitInfo
	{
		get
		{
			return this._currentHitInfo;
		}
	}

	public Vector3 origin
	{
		get
		{
			return this._origin;
		}
	}

	/// <summary>
	/// World-space unit vector taken from the last cast's start and end points, not from the value
	/// given to SetDirection; before the first cast both points are zero, so it is the zero vector.
	/// </summary>
	public Vector3 direction
	{
		get
		{
			return (this._endPoint - this._startPoint).normalized;
		}
	}

	public BeamObject reflection
	{
		get
		{
			return this._reflection;
		}
	}

	public BeamObject sourceBeam
	{
		get
		{
			return this._sourceBeam;
		}
	}

	public IControlable sourceObject
	{
		get
		{
			return this._sourceObject;
		}
	}

	/// <summary>
	/// Null when nothing with a holder is hit, including when the hit collider carries no
	/// BeamRecieverHolder.
	/// </summary>
	public BeamReciever targetObject
	{
		get
		{
			return (!(this._currentRecieverHolder != null)) ? null : this._currentRecieverHolder.reciever;
		}
	}

	public BeamRenderNode renderNode
	{
		get
		{
			return this._beamRenderNode;
		}
	}

	public BeamRecieverHolder currentRecieverHolder
	{
		get
		{
			return this._currentRecieverHolder;
		}
	}

	/// <summary>
	/// Set on each hit by comparing the new holder with the previous one, and set true by
	/// DestroySelf; a cast that hits nothing leaves it unchanged.
	/// </summary>
	public bool hasTargetChanged
	{
		get
		{
			return this._hasTargetChanged;
		}
	}

	/// <summary>
	/// Instantiate runs Awake before CreateNewBeam calls Setup, so these render nodes exist when
	/// Setup colours them. Each starts as a zero-length shape at the object's position until the
	/// first cast.
	/// </summary>
	private void Awake()
	{
		this._beamRenderNode = new BeamRenderNode(new Vector3[]
		{
			base.transform.position,
			base.transform.position
		}, 3f, 28f);
		this._haloRenderNode = new BeamHaloRenderNode(new Vector3[]
		{
			base.transform.position,
			base.transform.position
		}, 160f);
		this._endHalo = new RectangularRenderNode(base.transform.position);
	}

	private void Start()
	{
		// Only beams whose source is one of these four object types play the birth sound.
		if (this.sourceObject.objectType == LevelObjectTypes.STAR || this.sourceObject.objectType == LevelObjectTypes.COLLECTOR || this.sourceObject.objectType == LevelObjectTypes.PRISM || this.sourceObject.objectType == LevelObjectTypes.HOARDER)
		{
			SoundManager.PlaySound("RayBorn", false);
		}
	}

	private void OnDestroy()
	{
		// Mirrors Setup, which registers only NORMAL beams with the counter.
		if (this.RayType == BeamType.NORMAL)
		{
			NonScriptableSingleton<BeamCounter>.instance.Decrease(this);
		}
	}

	private void LateUpdate()
	{
		// Clearing the flag first means any number of Act calls in one frame cost a single raycast
		// and redraw.
		if (this._needCast)
		{
			this._needCast = false;
			this.RaycastProccess();
			this.UpdateGraphics();
		}
	}

	/// <summary>
	/// Local to this beam's transform; RaycastProccess converts it with TransformPoint on each
	/// cast.
	/// </summary>
	public void SetOrigin(Vector3 origin)
	{
		this._origin = origin;
	}

	/// <summary>
	/// Stored normalized in local space; a zero vector stays zero. Nothing is recast until Act is
	/// called.
	/// </summary>
	public void SetDirection(Vector3 dir)
	{
		this._direction = dir.normalized;
	}

	public void SetColor(BeamColor rayColor)
	{
		this.Colour = rayColor;
		this._beamRenderNode.SetColor(rayColor);
		this._haloRenderNode.SetColor(rayColor);
		this._endHalo.SetColor(rayColor);
	}

	public void SetIntensity(BeamIntensity rayIntensity)
	{
		this.Intensity = rayIntensity;
		this._beamRenderNode.SetIntensity(rayIntensity);
	}

	/// <summary>
	/// Links both ways: this beam holds the reflection for DestroyReflection, and the reflection's
	/// sourceBeam points back here.
	/// </summary>
	public void SetRelations(BeamObject reflection)
	{
		this._reflection = reflection;
		reflection._sourceBeam = this;
	}

	public void Act()
	{
		this._needCast = true;
	}

	/// <summary>
	/// Type and colour pick the mask, so call this after Setup. Non-NORMAL types use the active
	/// mask; a NORMAL beam whose colour is none of NORMAL, COLOR1 or COLOR2 keeps its previous
	/// mask. This variant passes the mask through Layers.GetFuckingPrismMask.
	/// </summary>
	public void SwitchMaskToOrdinary()
	{
		if (this.RayType == BeamType.NORMAL)
		{
			if (this.Colour != BeamColor.NORMAL)
			{
				if (this.Colour != BeamColor.COLOR1)
				{
					if (this.Colour == BeamColor.COLOR2)
					{
						this._rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_COLOR2_MASK);
					}
				}
				else
				{
					this._rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_COLOR1_MASK);
				}
			}
			else
			{
				this._rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_NORMAL_MASK);
			}
		}
		else
		{
			this._rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_ACTIVE_MASK);
		}
	}

	/// <summary>
	/// Same selection as SwitchMaskToOrdinary, but the raw layer masks are used without
	/// GetFuckingPrismMask.
	/// </summary>
	public void SwitchMaskToFuckingShield()
	{
		if (this.RayType == BeamType.NORMAL)
		{
			if (this.Colour != BeamColor.NORMAL)
			{
				if (this.Colour != BeamColor.COLOR1)
				{
					if (this.Colour == BeamColor.COLOR2)
					{
						this._rayCastMask = Layers.BEAM_COLOR2_MASK;
					}
				}
				else
				{
					this._rayCastMask = Layers.BEAM_COLOR1_MASK;
				}
			}
			else
			{
				this._rayCastMask = Layers.BEAM_NORMAL_MASK;
			}
		}
		else
		{
			this._rayCastMask = Layers.BEAM_ACTIVE_MASK;
		}
	}

	public static BeamObject CreateBeam(BeamIntensity rayIntensity, BeamColor rayColor, IControlable source)
	{
		return BeamObject.CreateNewBeam(BeamType.NORMAL, rayIntensity, rayColor, source);
	}

	/// <summary>
	/// Special beam types start with NORMAL intensity and colour.
	/// </summary>
	public static BeamObject CreateBeam(BeamType type, IControlable source)
	{
		return BeamObject.CreateNewBeam(type, BeamIntensity.NORMAL, BeamColor.NORMAL, source);
	}

	/// <summary>
	/// Copies type, intensity and colour only; origin, direction and relations must be set on the
	/// copy.
	/// </summary>
	public BeamObject CreateCopy(IControlable source)
	{
		return BeamObject.CreateNewBeam(this.RayType, this.Intensity, this.Colour, source);
	}

	public void DestroySelf()
	{
		// The holder is cleared and hasTargetChanged set before OnLostBeam runs, so the receiver
		// sees this beam already detached.
		if (this._currentRecieverHolder != null)
		{
			this._hasTargetChanged = true;
			BeamRecieverHolder previousHolder = this._currentRecieverHolder;
			this._currentRecieverHolder = null;
			previousHolder.reciever.OnLostBeam(this);
		}
		this._endHalo.CleanUp();
		this._beamRenderNode.CleanUp();
		this._haloRenderNode.CleanUp();
		// The reflection is not destroyed here; DestroyReflection handles it, and it destroys only
		// the direct reflection, not that beam's own reflection.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void DestroyReflection()
	{
		if (this._reflection != null)
		{
			this._reflection.DestroySelf();
			this._reflection = null;
		}
	}

	private static BeamObject CreateNewBeam(BeamType type, BeamIntensity rayIntensity, BeamColor rayColor, IControlable source)
	{
		// Each beam is a clone of the player's pureBeam prefab, placed at the world origin with no
		// rotation.
		BeamObject beamObject = UnityEngine.Object.Instantiate<BeamObject>(SingleScript<Player>.instance.pureBeam, Vector3.zero, Quaternion.identity);
		beamObject.Setup(type, rayIntensity, rayColor, source);
		// Unity's bool conversion treats a destroyed object as false, so the shared "Beams" parent
		// is recreated whenever it is missing or destroyed.
		if (!BeamObject._beams)
		{
			BeamObject._beams = new GameObject("Beams").transform;
		}
		beamObject.transform.parent = BeamObject._beams;
		// Only non-NORMAL beams raise the new-beam event on the level holder.
		if (type != BeamType.NORMAL)
		{
			SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
		}
		return beamObject;
	}

	private void Setup(BeamType type, BeamIntensity rayIntensity, BeamColor rayColor, IControlable source)
	{
		this._sourceObject = source;
		this.Colour = rayColor;
		this.Intensity = rayIntensity;
		this.RayType = type;
		this._beamColliderTransform = this.beamCollider.transform;
		this._haloParticlesTransform = this.haloPartilcles.transform;
		this._beamRenderNode.SetBeam(type, rayColor, rayIntensity);
		// NORMAL beams take their halo colour from rayColor and are counted; all other types get
		// an extra collider below, and DARK and ICE also get particles unless the hardware level
		// is ULTRA_SLOW.
		if (type == BeamType.NORMAL)
		{
			this._haloRenderNode.SetColor(rayColor);
			this._endHalo.SetColor(rayColor);
			NonScriptableSingleton<BeamCounter>.instance.Increase(this);
		}
		else
		{
			if (type == BeamType.DARK)
			{
				this._haloRenderNode.SetDarkColor();
				this._endHalo.SetDarkColor();
				if (Platform.hardwareLevel != HardwareLevel.ULTRA_SLOW)
				{
					((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PartsDark"), base.transform.position, base.transform.rotation)).transform.parent = this._beamColliderTransform;
				}
			}
			else if (type == BeamType.ICE)
			{
				this._haloRenderNode.SetDefaultColor();
				this._endHalo.SetDefaultColor();
				if (Platform.hardwareLevel != HardwareLevel.ULTRA_SLOW)
				{
					((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PartsIce"), base.transform.position, base.transform.rotation)).transform.parent = this._beamColliderTransform;
				}
			}
			// The additional collider is parented to the beam collider, so UpdateGraphics moves,
			// rotates and scales it with the beam.
			GameObject additionalCollider = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/BeamCollider"), base.transform.position, base.transform.rotation);
			additionalCollider.GetComponent<ReceivingBeam>().SetUp(type, this);
			this._additionalBeamColliderTransform = additionalCollider.transform;
			this._additionalBeamColliderTransform.parent = this._beamColliderTransform;
		}
		// Every beam starts with the ordinary mask, chosen from the type and colour just stored.
		this.SwitchMaskToOrdinary();
	}

	/// <summary>
	/// World start point and direction are rebuilt from the local origin and direction on each
	/// cast, so moving or rotating the transform moves the beam on the next Act.
	/// </summary>
	private void RaycastProccess()
	{
		this._startPoint = base.transform.TransformPoint(this._origin);
		Vector3 direction = base.transform.TransformDirection(this._direction);
		RaycastHit currentHitInfo;
		// Unbounded ray filtered by the current mask; only the nearest hit is used.
		if (Physics.Raycast(this._startPoint, direction, out currentHitInfo, float.PositiveInfinity, this._rayCastMask))
		{
			this._currentHitInfo = currentHitInfo;
			// Null when the collider has no holder; hitting such a collider after nothing or after
			// another holderless collider does not count as a change.
			BeamRecieverHolder hitHolder = currentHitInfo.collider.gameObject.GetComponent<BeamRecieverHolder>();
			this._endPoint = currentHitInfo.point;
			this._hasTargetChanged = (hitHolder != this._currentRecieverHolder);
			if (this._hasTargetChanged)
			{
				// The new holder is stored before the old receiver hears of the loss, and the loss
				// is reported before the new receiver is told of the beam.
				BeamRecieverHolder previousHolder = this._currentRecieverHolder;
				this._currentRecieverHolder = hitHolder;
				if (previousHolder)
				{
					previousHolder.reciever.OnLostBeam(this);
				}
				if (this._currentRecieverHolder)
				{
					this._currentRecieverHolder.reciever.OnRecieveBeam(this);
				}
			}
			else if (this._currentRecieverHolder)
			{
				// Same holder as on the last cast, so the receiver is told the beam moved.
				this._currentRecieverHolder.reciever.OnMoveBeam(this);
			}
			this.CheckTag();
		}
		else
		{
			// A miss drops the end effects and releases any held receiver.
			this._needBeamEnd = false;
			this._endHalo.SetSize(0f);
			BeamRecieverHolder previousHolder = this._currentRecieverHolder;
			this._currentRecieverHolder = null;
			if (previousHolder)
			{
				previousHolder.reciever.OnLostBeam(this);
			}
			// The end point is built in local space and then converted, so the 750 units are
			// scaled by the transform; with an overall scale of 2 the drawn beam is 1500 world
			// units long.
			this._endPoint = this._origin + this._direction * BeamObject.MAX_BEAM_LENGTH;
			this._endPoint = base.transform.TransformPoint(this._endPoint);
		}
		this._length = (this._startPoint - this._endPoint).magnitude;
	}

	private void CheckTag()
	{
		// End effects show when the hit collider has no holder, or when its holder is not tagged
		// NoParticleBeamCollider; a miss sets the flag false directly in RaycastProccess.
		this._needBeamEnd = ((this._currentRecieverHolder != null) ? this._currentRecieverHolder.tag != BeamObject.NON_PART_TAG : true);
	}

	/// <summary>
	/// Raised at the end of each redraw, after all transforms and render nodes hold the new shape.
	/// </summary>
	public event Action<BeamObject> UpdateGraphics_Event;

	private void UpdateGraphics()
	{
		Vector3 localScale = this._beamColliderTransform.localScale;
		// The collider's x scale is half the beam length; it is placed at the start, turned toward
		// the end, rotated 90 degrees on x and y, then shifted half a length along its own x axis.
		// Example: a 200-unit beam gets x scale 100 and a shift of -100.
		this._beamColliderTransform.localScale = new Vector3(this._length * 0.5f, localScale.y, localScale.z);
		this._beamColliderTransform.position = this._startPoint;
		this._beamColliderTransform.LookAt(this._endPoint);
		this._beamColliderTransform.Rotate(90f, 90f, 0f);
		this._beamColliderTransform.Translate(-this._length * 0.5f, 0f, 0f);
		// The halo particles sit 10 units above the end point, facing back toward the start.
		this._haloParticlesTransform.position = new Vector3(this._endPoint.x, this._endPoint.y + 10f, this._endPoint.z);
		this._haloParticlesTransform.LookAt(this._startPoint);
		// For a beam whose source is a black hole, the UV start comes from the black hole's entry
		// for sourceBeam.
		if (this._sourceObject is BlackHoleObject)
		{
			this._beamRenderNode.SetUVStart((this._sourceObject as BlackHoleObject)[this._sourceBeam].uvCurrentStart);
		}
		this._beamRenderNode.SetShape(new Vector3[]
		{
			this._startPoint,
			this._endPoint
		});
		this._haloRenderNode.SetShape(new Vector3[]
		{
			this._startPoint,
			this._endPoint
		});
		this._endHalo.SetPosition(this._endPoint);
		this.haloPartilcles.SetActive(this._needBeamEnd);
		// The end halo is 140 units when end effects are needed, otherwise 0.
		this._endHalo.SetSize((!this._needBeamEnd) ? 0f : BeamObject.BEAM_END_HALO_SIZE);
		if (this.UpdateGraphics_Event != null)
		{
			this.UpdateGraphics_Event(this);
		}
	}

	private static Transform _beams;

	public const float HEIGHT_POSITION = 30f;

	private const float BEAM_END_HALO_SIZE = 140f;

	private const string NON_PART_TAG = "NoParticleBeamCollider";

	public GameObject beamCollider;

	public GameObject haloPartilcles;

	/// <summary>
	/// Layer mask for the raycast, set by the two SwitchMask methods.
	/// </summary>
	private int _rayCastMask;

	private RaycastHit _currentHitInfo;

	private Vector3 _origin;

	private BeamObject _reflection;

	private BeamObject _sourceBeam;

	private IControlable _sourceObject;

	private const float MAX_BEAM_LENGTH = 750f;

	private float _length;

	private Vector3 _startPoint;

	private Vector3 _endPoint;

	private BeamRenderNode _beamRenderNode;

	private BeamHaloRenderNode _haloRenderNode;

	private RectangularRenderNode _endHalo;

	private BeamRecieverHolder _currentRecieverHolder;

	private bool _hasTargetChanged;

	private Transform _beamColliderTransform;

	private Transform _haloParticlesTransform;

	private Transform _additionalBeamColliderTransform;

	private Vector3 _direction = Vector3.zero;

	/// <summary>
	/// Set by Act and cleared by LateUpdate before casting.
	/// </summary>
	private bool _needCast;

	/// <summary>
	/// Whether the end halo and halo particles are shown; set on every cast.
	/// </summary>
	private bool _needBeamEnd;
}
