/*
 * Each frame compares position against x bounds of ±729 and y bounds of ±549; every branch body is
 * empty.
 */
using UnityEngine;

public class BulletWrap : MonoBehaviour {

	void Update () {
        if (transform.position.x > 729)
        {

        }
        else if (transform.position.x < -729)
        {

        }

        if (transform.position.y > 549)
        {

        }
        else if (transform.position.y < -549)
        {

        }
    }

}
