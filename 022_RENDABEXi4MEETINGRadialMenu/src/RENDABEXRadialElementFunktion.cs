namespace RENDABEX.i4MEETING.RadialMenu
{ 

	/// <summary>
	/// Action a radial menu element performs; empty means the element has no function.
	/// </summary>
	public enum RENDABEXRadialElementFunktion
	{
		highlight,
		information,
		backToSpawn,
		laserPointer,
		empty
	}


}
