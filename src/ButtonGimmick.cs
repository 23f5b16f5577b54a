using UnityEngine;

/// <summary>
/// Button the partner presses: tells the partner when the player is near, lets it hang on when it
/// arrives, and switches target off while pressed.
/// </summary>
public class ButtonGimmick : MonoBehaviour
{
    [SerializeField] PartnerController_copy partner;
    [SerializeField] GameObject target;
    public bool isPressed;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            partner.NotifyPlayerNearButton(true, transform);
        }
        else if (other.gameObject == partner.gameObject && !partner.IsOnShoulder)
        {
            partner.StartCoroutine(partner.HangOnButton(transform));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            partner.NotifyPlayerNearButton(false, null);
        }
    }

    public void PressButton()
    {
        isPressed = true;
        target.SetActive(false);
    }

    public void ResetButton()
    {
        isPressed = false;
        target.SetActive(true);
    }
}
