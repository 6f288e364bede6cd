/*
 * Message event subtype adding nothing beyond MessageEventBase.
 */
using UnityEngine;

public class WeeklyReportMessageEvent : MessageEventBase
{

}
