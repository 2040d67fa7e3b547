/*
 * Groups an object to animate, an Arrow object and an inputBlocked flag.
 */
using UnityEngine;

class TutorialAnimateObject {
  public GameObject animateObject;
  public GameObject Arrow;
  public bool inputBlocked;
}
