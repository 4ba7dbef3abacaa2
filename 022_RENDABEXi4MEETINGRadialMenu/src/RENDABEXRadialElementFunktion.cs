namespace RENDABEX.i4MEETING.RadialMenu
{ 

	/// <summary>
	/// Action a radial menu element performs; empty means the element has no function. The
	/// laser and info tools also go by WeaponRaySelectPointer/e_Laser and Info/e_Info, and
	/// empty by NONE.
	/// </summary>
	public enum RENDABEXRadialElementFunktion
	{
		highlight,
		information,
		backToSpawn,
		laserPointer,
		empty,
		VOICE,
		CAMERA_3RD_PERSON_VIEW,
		Info = information,
		e_Info = information,
		WeaponRaySelectPointer = laserPointer,
		e_Laser = laserPointer,
		NONE = empty
	}


}
