/*
 * Empty MonoBehaviour base class that declares no members of its own.
 */
using UnityEngine;

public abstract class EL_SingletonBase : MonoBehaviour
{
}
