/*
 * Collects the positions of HideZone-tagged objects once at Start and picks a zone for an AI to
 * take cover in.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideZoneControl : MonoBehaviour
{
    Vector3[] Zones;

    void Start()
    {
        GameObject[] Z = GameObject.FindGameObjectsWithTag("HideZone");
        List<Vector3> za = new List<Vector3>(0);
        foreach (GameObject x in Z)
        {
            za.Add(x.transform.position);
        }
        Zones = za.ToArray();
    }
    /// <summary>
    /// Walks the zones by squared distance and tests a zone for cover only when it is the nearest
    /// so far. A zone counts as cover when a Linecast to the enemy hits something, and the last
    /// such zone wins over the plain nearest one. Distance is squared, and with no zones the method
    /// returns the origin and 0.
    /// </summary>
    public Vector3 GetNearZone(Vector3 iAm, Vector3 enemy, out float Distance)
    {
        Vector3 point = new Vector3(0, 0, 0);
        bool hidden = false;
        Vector3 hiddenPoint = new Vector3(0, 0, 0);
        float Dist = Mathf.Infinity;
        float cdist;
        float dist = 0;
        float hiddenDist = 0;
        foreach (Vector3 x in Zones)
        {
            cdist = (x - iAm).sqrMagnitude;
            if (cdist < Dist)
            {
                point = x;
                Dist = cdist;
                dist = cdist;
                if (Physics.Linecast(x, enemy))
                {
                    hiddenDist = cdist;
                    hidden = true;
                    hiddenPoint = x;
                }
            }
        }
        Debug.Log("FInd NEAR " + hidden + " " + hiddenPoint);
        if (hidden)
        {
            Distance = hiddenDist;
            return hiddenPoint;
        }
        else
        {
            Distance = dist;
            return point;
        }
    }
}
