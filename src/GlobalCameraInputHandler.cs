/*
 * Keeps a static registry of every live GlobalCameraInputHandler so enabling and input cancelling
 * can be applied to groups of cameras at once. Instances join in Awake and leave in OnDestroy.
 * Each applies the shared enabled flag in Start, so one created after SetEnabled(false) starts
 * disabled. The Cancel methods pick cameras by Unity tag and ask each to skip its next input
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalCameraInputHandler : CameraInputHandler {
    private static bool mouseEnabled = true;

    private static List<GlobalCameraInputHandler> cameras = new List<GlobalCameraInputHandler>();

    public static GlobalCameraInputHandler Find(Predicate<GlobalCameraInputHandler> search) {
        return cameras.Find(search);
    }

    public static List<GlobalCameraInputHandler> FindAll(Predicate<GlobalCameraInputHandler> search) {
        return cameras.FindAll(search);
    }

    public static bool isEnabled() {
        return mouseEnabled;
    }

    /// <summary>
    /// Stores the flag for later instances and applies it to every registered one now.
    /// </summary>
    public static void SetEnabled(bool on) {
        mouseEnabled = on;
        foreach (GlobalCameraInputHandler cam in cameras) {
            cam.enabled = isEnabled();
        }
    }

    protected override void Awake() {
        base.Awake();
        cameras.Add(this);
    }

    protected override void Start() {
        base.Start();
        enabled = isEnabled();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        cameras.Remove(this);
    }

    public static void CancelAllInputs() {
        GlobalCameraInputHandler.FindAll(cam => (cam.CompareTag("MainCamera") || cam.CompareTag("GUICamera") || cam.CompareTag("UICamera"))).ForEach(cam => cam.CancelInputs());
    }

    public static void CancelAllGameInputs() {
        GlobalCameraInputHandler.FindAll(cam => (cam.CompareTag("MainCamera") || cam.CompareTag("GUICamera"))).ForEach(cam => cam.CancelInputs());
    }

    public static void CancelGUICameraInputs() {
        GlobalCameraInputHandler.FindAll(cam => (cam.CompareTag("GUICamera"))).ForEach(cam => cam.CancelInputs());
    }
}
