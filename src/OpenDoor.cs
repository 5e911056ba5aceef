using UnityEngine;

public class OpenDoor : MonoBehaviour
{
    public void OpenTheDoor()
    {
        // An open door no longer blocks the way.
        gameObject.SetActive(false);
    }
}
