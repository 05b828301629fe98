/*
 * An empty component marking a panel that GTAUIManager can refer to.
 */
using UnityEngine;

public class UIManageblePanel : MonoBehaviour
{
}
