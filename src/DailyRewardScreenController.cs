using UnityEngine;

/// <summary>
/// Holds no behaviour.
/// </summary>
public class DailyRewardScreenController : MonoBehaviour
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
