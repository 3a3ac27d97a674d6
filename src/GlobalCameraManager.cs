/*
 * Global registry that runs camera input handlers from a single LateUpdate. It calls RunLateUpdate
 * on each registered handler in descending camera depth order. The static constructor creates a
 * persistent host object on first use of the type, so registering a camera also brings the updater
 * into being.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalCameraManager : StaticScript
{
	static List<GlobalCameraInputHandler> cameras = new List<GlobalCameraInputHandler>();
	public static readonly GlobalCameraManager instance;

	static GlobalCameraManager()
	{
		GameObject go = new GameObject("GlobalCameraManager");
		DontDestroyOnLoad(instance = go.AddComponent<GlobalCameraManager>());
	}

	public static void AddCamera(GlobalCameraInputHandler cam)
	{
		cameras.Add(cam);
		SortCameras();
	}

	public static void RemoveCamera(GlobalCameraInputHandler cam)
	{
		cameras.Remove(cam);
		SortCameras();
	}

	static void SortCameras()
	{
		cameras.Sort(delegate(GlobalCameraInputHandler cam1, GlobalCameraInputHandler cam2) 
		{
			// The negated comparison sorts in descending order: depths 2, 0, 1 become 2, 1, 0.
			return -cam1.camera.depth.CompareTo(cam2.camera.depth);
		});
	}

	void LateUpdate()
	{
		cameras.ForEach(cam=>cam.RunLateUpdate());
	}
}
