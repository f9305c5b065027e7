/*
 * Scene references for one balloon: the mesh hidden on pop and its effect.
 */
using UnityEngine;
using System;

[Serializable]
public class BalloonData
{
    public GameObject meshNode;
    public GameObject pfxPrefab;
    public GameObject pfxParentNode;

    [HideInInspector]
    public GameObject pfxInstance;
}
