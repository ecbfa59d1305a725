using System;
using UnityEngine;

/// <summary>
/// Empty setup component that can be added from the component menu and has no fields or behavior.
/// </summary>
[Serializable]
[AddComponentMenu("DRALAVIASetup/PaymentSetup")]
[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CPaymentSetup : MonoBehaviour
{
}
