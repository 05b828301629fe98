using System.Collections.Generic;
using UnityEngine;

// Keeps the shown canvases in order: the last one set to front is drawn over the others.
public static class UIManager
{
    private const int FirstSortingOrder = 100;

    private static List<Canvas> _canvases = new List<Canvas>();

    public static void SetToFront(Canvas canvas)
    {
        _canvases.Remove(canvas);
        _canvases.Add(canvas);
        Order();
    }

    public static void Remove(Canvas canvas)
    {
        _canvases.Remove(canvas);
        Order();
    }

    private static void Order()
    {
        for (int i = 0; i < _canvases.Count; i++)
            _canvases[i].sortingOrder = FirstSortingOrder + i;
    }
}
