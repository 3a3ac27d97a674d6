/** ClientProfile
 *  The player's settings kept on the client side of the profile (FreezerUserData3ProfileDef, "cM").
 */
public class ClientProfile
{
	// How the hero is steered: its values are those of Hero3.ControlMode (TARGET, THUMBSTICK).
	public enum ControlMode
	{
		TAP = 0,
		JOYSTICK = 1,
		STYLUS = TAP
	}
}
