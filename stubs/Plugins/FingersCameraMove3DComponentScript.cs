// Stand-in for Fingers (DigitalRubyShared) FingersCameraMove3DComponentScript: only the flag the project sets.
using UnityEngine;

namespace DigitalRubyShared
{
    public class FingersCameraMove3DComponentScript : MonoBehaviour
    {
        public static bool IsUserUpDown;
    }
}
