using UnityEngine;

// The map marker of its object, or of the external target when one is set, in its colour.
public class IndicateObjOnMap : MonoBehaviour
{
    public Transform externalTarget;
    public Color Color = Color.white;
}
