/*
 * One pool entry: a GameObject and its type, free while the object is inactive.
 */
using UnityEngine;

[System.Serializable]
public class PoolObj
{
	public GameObject Obj;
	public PoolObjType Type;
}
