using UnityEngine;

public class IndicateObjOnMap : MonoBehaviour
{
    public Transform externalTarget;
    public Color Color = Color.white;

    // What the marker shows on the map: the external target if set, else its own object.
    public Transform Target
    {
        get
        {
            return externalTarget != null ? externalTarget : transform;
        }
    }
}
