/*
 * Message type ids for battle verify, info, join and leave traffic.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleMsgType
{
    public const short Verify = 10000;
    public const short Info = 10001;
    public const short Join = 10002;
    public const short Leave = 10003;
}
