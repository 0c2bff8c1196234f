// Stand-ins for NGUI's NGUITools and for Unity's Standard Assets camera script SmoothFollow:
// only what this project reads or switches. SmoothFollow moves nothing here.
using UnityEngine;

public static class NGUITools { public static float soundVolume = 1f; }

public class SmoothFollow : MonoBehaviour { }
