/*
 * Empty Unity component that adds no behaviour; only its presence on a GameObject matters.
 */
using UnityEngine;

public class VisibleByCamera : MonoBehaviour
{
}
