/*
 * Holds patrol point arrays for each room, assigned in the Inspector. A static Instance lets other
 * scripts look up the points by room tag string.
 */
using UnityEngine;

public class PatrolManager : MonoBehaviour
{
    public static PatrolManager Instance;

    // 각 방별 순찰 포인트 배열 (Inspector에서 할당)
    public Transform[] roomAPoints;
    public Transform[] roomBPoints;
    public Transform[] roomCPoints;
    public Transform[] roomDPoints;
    public Transform[] roomEPoints;
    public Transform[] roomFPoints;
    public Transform[] roomGPoints;
    public Transform[] roomHPoints;
    public Transform[] roomIPoints;

    private void Awake()
    {
        // The field is set without any check. If several managers exist, the one whose Awake runs
        // last is kept.
        Instance = this;
    }

    // 방 태그(문자열)로 해당 방의 순찰 포인트 배열 반환
    public Transform[] GetPatrolPointsForRoom(string roomTag)
    {
        switch (roomTag)
        {
            case "RoomA": return roomAPoints;
            case "RoomB": return roomBPoints;
            case "RoomC": return roomCPoints;
            case "RoomD": return roomDPoints;
            case "RoomE": return roomEPoints;
            case "RoomF": return roomFPoints;
            case "RoomG": return roomGPoints;
            case "RoomH": return roomHPoints;
            case "RoomI": return roomIPoints;
            // An unknown tag returns a new empty array rather than null. For example, "RoomZ"
            // yields 0 points, and callers can read Length safely.
            default: return new Transform[0];
        }
    }
}
