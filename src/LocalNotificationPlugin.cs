/*
 * Schedules local notifications through a Java receiver object that is created lazily. Times are
 * checked against MyDateTime.Now, and any time not in the future is dropped without error.
 * CleanNotification clears pending notifications and releases the object, and the next add creates
 * it again.
 */
using UnityEngine;
using System;

public class LocalNotificationPlugin : MonoBehaviour {
	private static AndroidJavaObject jo = null;

	private static readonly string javaClassName = "com.unity.plugin.localnotification.MyAlarmReceiver";
	
	public enum Repeat{
		NONE,
		YEAR,
		MONTH,
		DAY,
		HOUR,
		MINUTE,
		SECOND
	}

	public static void RegisterNotificationService(){
		_registerNotificationService();
	}
	private static void _registerNotificationService(){
	}

	public static void AddNotificationSpecifiesHour(string message, int hour, bool isRepeatDay){
		int year	= MyDateTime.Now.Year;
		int month	= MyDateTime.Now.Month;
		int day		= MyDateTime.Now.Day;
		// Builds today's date at the given hour on the adjusted clock. An hour outside 0–23 makes
		// the DateTime constructor throw.
		DateTime newDate = new DateTime( year, month, day, hour, 0, 0 );
		// A daily repeat whose time has passed moves to tomorrow. For example, at 20:30 with hour
		// 9 it is set for tomorrow at 09:00. A one-off time that has passed is dropped by
		// AddNotification.
		if( isRepeatDay && newDate <= MyDateTime.Now ){
			newDate = newDate.AddDays(1);
		}
		AddNotification(message, newDate.ToString("yyyy-MM-dd HH:mm:ss"), isRepeatDay ? (int)Repeat.DAY : (int)Repeat.NONE, 1);
	}

	public static void AddNotification(string message, string newDate, int repeatType, int repeatAmount){
		// The text is parsed with the current culture's rules.
		DateTime temp = Convert.ToDateTime(newDate);
		if( temp > MyDateTime.Now ){

			if( jo == null ){
				try {
					jo = new AndroidJavaObject(javaClassName);
				} catch (Exception) {
					Debug.LogWarning( "Create LocalNotification Failed , JavaClassObj : " + javaClassName );
				}
			}

			if( jo == null ){
				return;
			}

			jo.Call("sendNotification", string.Empty, message, newDate, repeatType, repeatAmount);
		}
	}
	
	public static void CleanNotification(){
		if( jo == null ){
			return;
		}
		jo.Call("Clean");
		jo.Dispose();
		jo=null;
	}
}
