/*
 * Game controller component with an empty Start, so attaching it changes nothing.
 */
using UnityEngine;
namespace UnityGame.App
{
    public class Controller : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
