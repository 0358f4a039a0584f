/*
 * Watches a box's rigidbody every frame. Once the box falls faster than 0.1 units per second
 * downward, the body turns Dynamic and is marked as dropped. After that, a hard landing destroys
 * the object.
 */
using UnityEngine;

public class BoxBody : MonoBehaviour
{
    private Rigidbody2D rigidbody;
    private bool isDrop;

    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();

        isDrop = false;
    }

    private void Update()
    {
        CheckFall();
    }

    private void CheckFall()
    {
        // While the box keeps falling, Drop runs again on every frame, not only on the first one.
        if (rigidbody.velocity.y < -0.1f)
        {
            Drop();
        }
    }

    private void Drop()
    {
        rigidbody.bodyType = RigidbodyType2D.Dynamic;

        Release();

        isDrop = true;
    }

    private void Release()
    {
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (isDrop)
        {
            // A relative speed along y above 0.5 at the first contact counts as a hard landing.
            // For example, 0.3 leaves the box intact.
            if (collision.contacts[0].relativeVelocity.y > 0.5f)
            {
                Break();
            }
        }
    }

    public void Break()
    {
        Destroy(gameObject);
    }
}
