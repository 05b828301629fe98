using System;
using UnityEngine;

/// <summary>
/// Scene hub of the traffic events: a character got into or out of a car.
/// </summary>
public class TrafficEventMaster : MonoBehaviour
{
    public static TrafficEventMaster Instance;

    public event Action<CharLife, CarLife> OnGetInTheCar;
    public event Action<CharLife, CarLife> OnGetOutTheCar;

    void Awake()
    {
        Instance = this;
    }

    public void GetInTheCar(CharLife charLife, CarLife carLife)
    {
        if (OnGetInTheCar != null)
            OnGetInTheCar(charLife, carLife);
    }

    public void GetOutTheCar(CharLife charLife, CarLife carLife)
    {
        if (OnGetOutTheCar != null)
            OnGetOutTheCar(charLife, carLife);
    }
}
