/*
 * Serializable data holders with no behaviour. IdleAnim pairs an idle clip name with a time, and
 * BunnyVisibleMeshItem groups, for one BunnyVisibleMeshState, a character's animation, eye
 * objects, attachment nodes, and accessory prefab and instance pairs.
 */
using System;
using UnityEngine;
using BVModels;

[System.Serializable]
public class IdleAnim
{
    public string idleName;
    public float time;
}

[System.Serializable]
public class BunnyVisibleMeshItem
{
    public BunnyVisibleMeshState state;
    public Animation animatedCharacter;
    public GameObject character;
    public GameObject mesh;
    public GameObject prefab;
    public GameObject eyesOpen;
    public GameObject eyesClosed;
    public Transform headNode;
    public Transform earLeftNode;
    public Transform earRightNode;
    public GameObject accessoryEarLeftPrefab;
    public GameObject accessoryEarLeftInstance;
    public GameObject accessoryEarRightPrefab;
    public GameObject accessoryEarRightInstance;
    public Transform backNode;
    public GameObject accessoryBackPrefab;
    public GameObject accessoryBackInstance;
    public GameObject accessoryHeadPrefab;
    public GameObject accessoryHeadInstance;
}
