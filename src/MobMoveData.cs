/*
 * Asset holding mob starting positions and a four-component movement setting.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Create MobMoveData", fileName = "MobMoveData")]
public class MobMoveData : ScriptableObject
{
    [SerializeField] public Vector3[] startPositions;
    [SerializeField] public Vector4 moveDimension;
}
