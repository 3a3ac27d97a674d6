// Stand-in for the Android immersive-mode plug-in: there are no system bars to hide.
public static class ImmersiveMode {
	public static void AddCurrentActivity() { }
}
