/*
 * Holds one environment's assets and settings: tree prefabs and their height and rotation range,
 * two terrain texture layers with tile sizes, colour pairs and the three wisp prefabs.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity show and save this as a nested field of a component.
/// </summary>
[System.Serializable]
public class VegetationEnvironment
{
    public GameObject[] trees;
    public Texture2D layer0;
    public float lowTileSize;
    public Texture2D layer1;
    public float highTileSize;
    public ColorPair[] colors;
    public GameObject commonWisp;
    public GameObject rareWisp;
    public GameObject epicWisp;
    public float treeHeight;
    public float minTreeRotation;
    public float maxTreeRotation;
}
