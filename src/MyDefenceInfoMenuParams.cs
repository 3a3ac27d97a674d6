/*
 * Carries a defence entry and a hint arrow type as window parameters.
 */
using UnityEngine;
using System;
using Client;
using Client.Data;

public class MyDefenceInfoMenuParams : Window2Params
{
	public UserDefenceDef defence;
	public HintArrow.Type hintType;
}
