/*
 * Uses its child transforms as spawn points: it picks a random one, or the one nearest to or
 * farthest from a position, and can move the local player to a random point. shift and getInstance
 * reach whichever instance awakened last.
 */
using TDSTK;
using UnityEngine;

public class RandomPlaceBorner : MonoBehaviour {

    Transform[] points;

    static RandomPlaceBorner instance = null;
    void Awake() {
        instance = this;
        // The points are the children; the parent's own transform is none.
        points = System.Array.FindAll(GetComponentsInChildren<Transform>(), t => t != transform);
    }


    void shiftRandomPosition() {
        Transform tran = GameManager.getInstance().localPlayer.transform;
        shiftRandomPosition(tran);
    }


    void shiftRandomPosition(Transform tr) {
        Transform target = getRandomTransform();
        tr.position = target.position;
    }

    public Transform getRandomTransform() {
        return points[Random.Range(0, points.Length)];
    }



    /// <summary>
    /// Throws if no RandomPlaceBorner has awakened yet, because instance is still null.
    /// </summary>
    public static void shift() {
        instance.shiftRandomPosition();
    }

    internal Transform getNearPoint(Vector3 position) {
        Transform nearPoint = null;
        float nearestDist = float.MaxValue;
        foreach (Transform p in points) {
            float f = Vector3.Distance(p.position, position);
            if (f < nearestDist) {
                nearPoint = p;
                nearestDist = f;
            }
        }
        return nearPoint;
    }


    internal Transform getFarPoint(Vector3 position) {
        Transform farPoint = null;
        // Starting at 0 means a point at exactly the given position is never chosen; with no
        // points, both searches return null.
        float farthestDist = 0;
        foreach (Transform p in points) {
            float f = Vector3.Distance(p.position, position);
            if (f > farthestDist) {
                farPoint = p;
                farthestDist = f;
            }
        }
        return farPoint;
    }


    public static RandomPlaceBorner getInstance() {
        return instance;
    }
}
