using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    /// <summary>
    /// The player's input: the "Horizontal"/"Vertical" axes (relative to the main camera when there is one) and the
    /// "Jump" button, handed to the character each physics step. Add it before the GTAThirdPersonCharacter: the
    /// character takes it as the mark of the player.
    /// </summary>
    public class GTAThirdPersonUserControl : MonoBehaviour
    {
        private GTAThirdPersonCharacter m_Character;

        private void Start()
        {
            m_Character = GetComponent<GTAThirdPersonCharacter>();
        }

        private void FixedUpdate()
        {
            float h = Input.GetAxis("Horizontal");
            float v = Input.GetAxis("Vertical");
            Vector3 move = v*Vector3.forward + h*Vector3.right;

            if (Camera.main != null)
            {
                Transform cam = Camera.main.transform;
                move = v*Vector3.Scale(cam.forward, new Vector3(1, 0, 1)).normalized + h*cam.right;
            }

            m_Character.Move(move, false, Input.GetButton("Jump"));
        }
    }
}
