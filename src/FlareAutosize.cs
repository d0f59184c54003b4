/*
 * Scales a lens flare's brightness with its distance from the main camera every frame.
 */
using UnityEngine;
 
 public class FlareAutosize : MonoBehaviour {
 
     private LensFlare flare;
     private Camera cam;
 
     public float size;
 
     void Start () {
         flare = GetComponent<LensFlare>();
         cam = Camera.main;
     }
 
     void Update () {
         float dist = Vector3.Distance(flare.transform.position, cam.transform.position);
         // Brightness is size over half the distance; for example, size 10 at 20 units gives 1.
         float brightness = ((size / (dist*0.5f)));
         flare.brightness = brightness;
     }
 }
