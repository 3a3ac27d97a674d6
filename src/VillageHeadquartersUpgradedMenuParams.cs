/*
 * Parameters for VillageHeadquartersUpgradedMenu; it carries no fields of its own.
 */
using Client.Data;

public class VillageHeadquartersUpgradedMenuParams : Window2Params {
}
