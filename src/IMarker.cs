/*
 * Contract for a marker: path, active flag, storage and marker types, size and width.
 */
using UnityEngine;

public interface IMarker
{
    void SetPath(string path);
    string GetPath();
    void SetActive(bool value);
	bool GetActive ();
    PrineVik.StorageType storageType { set; get; }
    PrineVik.MarkerType markerType { get; set; }
    Vector2 Size { set; get; }
    float GetWidth();
}
