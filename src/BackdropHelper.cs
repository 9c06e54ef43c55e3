/*
 * Declares empty Start and Update hooks, so it adds no behaviour.
 */
using UnityEngine;

public class BackdropHelper : MonoBehaviour
{

   void Start()
   {

   }

   void Update()
   {

   }
}
