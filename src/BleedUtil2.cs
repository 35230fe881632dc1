namespace Imp
{
    using UnityEngine;

    /// <summary>
    /// Shadow Blink. BleedUtil's dash, but along the aim direction with its vertical part removed,
    /// so the body keeps its height.
    /// </summary>
    public class BleedUtil2 : BleedUtil
    {
        protected override Vector3 GetBlinkVector()
        {
            Vector3 aimDirection = base.inputBank.aimDirection;
            return new Vector3(aimDirection.x, 0f, aimDirection.z).normalized;
        }
    }
}
