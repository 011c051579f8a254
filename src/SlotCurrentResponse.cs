/*
 * Plain serializable data classes that JsonUtility fills from the current-result reply.
 * SlotCurrentResponse holds the status fields and can_play. SlotCurrentData holds the countdown,
 * the result to show on the wheel, the current and next slots, and the recent results list.
 */
using System;
using UnityEngine;

[Serializable]
public class SlotCurrentResponse
{
    public bool status;
    public string message;
    public string account_status;
    public bool can_play;
    public SlotCurrentData data;
}

[Serializable]
public class SlotCurrentData
{
    public string server_time;
    public int countdown;

    public SlotResultItem previous;

    // Previous result for wheel spin
    public SlotResultItem display_result;

    // Current result slot
    public SlotResultItem current;

    // Next upcoming slot
    public SlotNextItem next;

    public SlotResultItem[] last_results;
}

[Serializable]
public class SlotResultItem
{
    public int id;
    public int agent_id;
    public string agent_name;

    public string result_date;
    public int slot_no;
    public string slot_time;
    public string slot_code;

    public int result_value;
    /// <summary>
    /// The controller treats an empty value or "Normal" as normal. "2x" and "4x" make it use 7 and
    /// 8 as the center reel target instead of result_value.
    /// </summary>
    public string result_value_ex;

    public bool is_override;
    public string override_by;
    public string override_reason;
}

[Serializable]
public class SlotNextItem
{
    public int slot_no;
    public string slot_time;
    public string slot_code;
}
