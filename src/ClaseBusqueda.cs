/*
 * Extension method that searches a transform's hierarchy breadth-first and returns the first
 * descendant with the given name.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ClaseBusqueda
{
    public static Transform RecursiveFindChild(this Transform objeto, string nombreABuscar)
    {
        List<Transform> pending = new List<Transform>();
        pending.Add(objeto);

        // The list works as a queue: the front transform's children are compared by name, those
        // with children of their own are queued, and then the front is dropped. The starting
        // transform's own name is never compared, and null is returned when nothing matches.
        while (pending.Count > 0)
        {
            for (int i = 0; i < pending[0].transform.childCount; i++)
            {
                if (pending[0].transform.GetChild(i).name == nombreABuscar)
                {
                    return pending[0].transform.GetChild(i);
                }

                if (pending[0].transform.GetChild(i).childCount > 0)
                {
                    pending.Add(pending[0].transform.GetChild(i));
                }
            }

            pending.RemoveAt(0);
        }

        return null;
    }
}
