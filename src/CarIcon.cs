/*
 * A component with no members, adding no data or behaviour of its own.
 */
using UnityEngine;

public class CarIcon : MonoBehaviour
{
}
