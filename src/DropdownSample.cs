/*
 * Shows the selected indices of two TextMeshPro dropdowns in a label when the button handler runs,
 * or an error message if the placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text = null;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder = null;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder = null;

    /// <summary>
    /// Button click event
    /// </summary>
    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked, because its value is -1 while nothing is
        // chosen; -1 shows the error text.
        text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : "Error: Please make a selection";
    }
}
