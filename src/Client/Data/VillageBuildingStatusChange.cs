/*
 * Records one building's status change, with its old and new status and a message.
 */
using Client.Data;
using System;

namespace Client.Data {
public struct VillageBuildingStatusChange
{
    public VillageBuildingDef buildingDef;

    public VillageBuildingStatusDef.Type newStatus;

    public VillageBuildingStatusDef.Type oldStatus;

    public string message;
}
}
