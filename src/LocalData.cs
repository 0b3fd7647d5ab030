using UnityEngine;
using UnityEngine.Advertisements;

public partial class LocalData : MonoBehaviour
{
}
