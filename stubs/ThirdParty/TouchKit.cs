// Stand-in for the TouchKit gesture library: keeps the registered recognizers; gestures never fire on their own.
using System;
using System.Collections.Generic;

public enum TKGestureRecognizerState { Possible, Began, RecognizedAndStillRecognizing, FailedOrEnded, Recognized }

public abstract class TKAbstractGestureRecognizer {
	public bool enabled = true;
	public TKGestureRecognizerState state = TKGestureRecognizerState.Possible;
}

public class TKPinchRecognizer : TKAbstractGestureRecognizer {
	public event Action<TKPinchRecognizer> gestureRecognizedEvent;
	public event Action<TKPinchRecognizer> gestureCompleteEvent;
	public float deltaScale;
	public float accumulatedScale = 1f;
}

public class TKRotationRecognizer : TKAbstractGestureRecognizer {
	public event Action<TKRotationRecognizer> gestureRecognizedEvent;
	public event Action<TKRotationRecognizer> gestureCompleteEvent;
	public float deltaRotation;
	public float accumulatedRotation;
}

public static class TouchKit {
	static readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer) {
		if (recognizer != null && !recognizers.Contains(recognizer)) recognizers.Add(recognizer);
	}

	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer) {
		recognizers.Remove(recognizer);
	}

	public static void removeAllGestureRecognizers() {
		recognizers.Clear();
	}
}
