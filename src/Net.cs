/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class Net : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
