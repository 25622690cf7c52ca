/*
 * In Start, moves this object to center in x and y and keeps its z.
 */
using UnityEngine;

public class MoveCenter : MonoBehaviour {

    public Vector2 center = Vector2.zero;


    void Start() {
        moveToCenter();
    }


    void moveToCenter() {
        Vector3 v = transform.position;
        transform.position = new Vector3(center.x, center.y, v.z);
    }
}
