/*
 * Pairs a store type with a row id that selects a table row.
 */
using UnityEngine;

public class StoreItemData
{
    public StoreType storeType;
    public int id;
}
