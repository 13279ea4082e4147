/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
using Network;
using UI;

public class Test_GeneralImageLoad : MonoBehaviour
{
}
