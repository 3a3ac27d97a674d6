/*
 * Carries the hint arrow type that building menus pass on to their panels.
 */
using UnityEngine;
using Client.Data;
using Client;

public class VillageBuildingMenuParams : Window2Params {
    public HintArrow.Type hintType;
}
