/*
 * Holds an integer length for a block, set in the inspector.
 */
using UnityEngine;

public class BlockInfo : MonoBehaviour
{

    public int length;
}
