/*
 * Returns the panel's animator to Idle and destroys each child object, emptying the money shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangePanelScript : MonoBehaviour
{
    public Button ReceiveMoneyButton;

    private void ChangeGiven()
    {
        GetComponent<Animator>().Play("Idle");

        foreach(Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
