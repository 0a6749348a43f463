/*
 * Base for objects that react to beams. It keeps the list of beams currently hitting it, ignores
 * beams of other colours when the object is colour-dependent, and forwards start, move and release
 * to virtual hooks. Its LateUpdate turns the list size into activation and deactivation.
 */
using System;
using System.Collections.Generic;

public abstract class BeamReciever : LevelObject
{
	public BeamObject anyBeam
	{
		get
		{
			return this._recievedBeams.Count <= 0 ? null : this._recievedBeams[0];
		}
	}

	public bool isBeamAmountSatisfactory
	{
		get
		{
			// True for up to 10 beams, including 10.
			return this._recievedBeams.Count <= 10;
		}
	}

	public virtual void StartBeam(BeamObject beam)
	{
	}

	public virtual void ProcessBeam(BeamObject beam)
	{
	}

	public virtual void ReleaseBeam(BeamObject beam)
	{
	}

	public void OnRecieveBeam(BeamObject beam)
	{
		if (!this.isColorDependent || this.dependColor == beam.Colour)
		{
			// A beam already in the list is not added twice, but StartBeam still runs again.
			if (!this._recievedBeams.Contains(beam))
			{
				this._recievedBeams.Add(beam);
			}
			this.StartBeam(beam);
		}
	}

	public void OnMoveBeam(BeamObject beam)
	{
		if (!this.isColorDependent || this.dependColor == beam.Colour)
		{
			// Moves are passed on only while the object is ACTIVATED or DISCOVERED.
			if (this._objectState == LevelObjectState.ACTIVATED || this._objectState == LevelObjectState.DISCOVERED)
			{
				this.ProcessBeam(beam);
			}
		}
	}

	public void OnLostBeam(BeamObject beam)
	{
		if (!this.isColorDependent || this.dependColor == beam.Colour)
		{
			this._recievedBeams.Remove(beam);
			this.ReleaseBeam(beam);
		}
	}

	private void LateUpdate()
	{
		// Activation starts on the first frame the list is non-empty and breaks on the first frame
		// it is empty again, so a beam lost and regained within one frame triggers neither.
		if (!this._recieved && this._recievedBeams.Count > 0)
		{
			this._recieved = true;
			base.StartActivation(false);
			this.ActivationStartEventWrapper();
		}
		else if (this._recieved && this._recievedBeams.Count == 0)
		{
			this.DeactivationStartEventWrapper();
			this._recieved = false;
			this.BreakActivation();
		}
	}

	protected bool _recieved;

	protected List<BeamObject> _recievedBeams = new List<BeamObject>();
}
