/*
 * Holds window parameters: an item, its current enchantment, candidate enchantments (empty by
 * default) and a callback taking an EnchantmentDef.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

public class MageTowerSelectEnchantmentMenuParams : Window2Params
{
    public System.Action<EnchantmentDef> customCloseFunc;
    public EnchantmentDef existingEnchantment;
    public List<EnchantmentDef> potentialEnchantmentsList = new List<EnchantmentDef>();
    public ItemDef itemDef;
}
