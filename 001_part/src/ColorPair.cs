/*
 * Holds a tree colour and a terrain colour as one serializable value.
 */
using UnityEngine;
using System;

[Serializable]
public class ColorPair {
	public Color treeColor;
	public Color terrainColor;
}
