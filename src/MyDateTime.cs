using System;
using UnityEngine;
using System.Net;
using System.Net.Sockets;

//获取常规日时间格式数据用.Year .Now.Month 之类的
//例如  MyDateTime.Now.Day //用于日期范围查询
//例如  MyDateTime.Now.Year //用于日期范围查询
//格式 yyyy-MM-dd HH:mm:ss

// time unit SECOND
public class MyDateTime
{
    public enum Season
    {
        Spring,
        Summer,
        Fall,
        Winter,
    }

	static private DateTime dateGameBeginUtc; // 遊戲啟動時連接伺服器回傳的 UTC 時間
    static private DateTime dateUnixStartTime = new DateTime(1970, 1, 1);

	static private DateTime s_NTPDateTime = DateTime.MinValue;
    static private long s_DeviationTicks = 0;           // 本地電腦時間與 Server UTC 時間差, 用於計算 UtcNow
    static private long s_OffsetDeviationTicks = 0;     // 本地電腦時間與 Server 時(可能有時區修正)的時間差, 用於計算 Now

	static string[] servers = new string[]{
		"time.nist.gov",
		"time.stdtime.gov.tw",
		"tock.stdtime.gov.tw",
		"watch.stdtime.gov.tw",
		"clock.stdtime.gov.tw",
		"tick.stdtime.gov.tw"
	};

	static bool isFirstSetuped = false;
	static bool isChecking = false;

    /// <summary>
    /// seconds is Unix UTC. seconds_offset shifts only Now. Returns 0 on the first call; after that
    /// it returns how far the old estimate ran ahead, e.g. predicted 100 and server 95 gives 5.
    /// </summary>
    static public double SetServerUtcSeconds(long seconds, long seconds_offset, bool is_fix_timezone = true)
    {
        DateTime utc = ConvertUnixTime(seconds); // 轉為 UTC 時間(看似是 local 時間, 但實際上是 UTC)

        // 啟動時呼叫到這個地方, 這時 Unity 是以 UTC 時間啟動的, 所以把時間的 tick 扣除與 UTC 時間差, 及得到 UTC 時間. 讀秒時再加上 gameBeginUtc 及可得到 server UTC 時間
        double tbegin_offset = isFirstSetuped ? (dateGameBeginUtc.AddSeconds(Time.unscaledTime) - utc).TotalSeconds : 0; // Resume 後的時差

        // Back-dating by unscaledTime lets dateGameBeginUtc plus elapsed game time predict server
        // UTC.
        dateGameBeginUtc = utc.AddSeconds(-Time.unscaledTime);

        s_DeviationTicks = (utc - DateTime.UtcNow).Ticks;

        if (is_fix_timezone)
            s_OffsetDeviationTicks = (ConvertUnixTime(seconds + seconds_offset) - DateTime.Now).Ticks;

        isFirstSetuped = true;

        return tbegin_offset;
    }

	public static DateTime UtcNow {
		get {
            return DateTime.UtcNow.AddTicks(s_DeviationTicks);
		}
	}

    public static DateTime Now
    {
        get
        {
            return DateTime.Now.AddTicks(s_OffsetDeviationTicks);
        }
    }

	protected static void GetNtpTime()
	{
		
		// Server UtcTime
		byte[] ntpData = new byte[48];
		ntpData[0] = 0x1B;

		IPAddress[] addresses = Dns.GetHostEntry(servers[0]).AddressList;
		IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);
		Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
		socket.ReceiveTimeout = 3000;
		try
		{
			socket.Connect(ipEndPoint);
			socket.Send(ntpData);
			socket.Receive(ntpData);
		}
		finally
		{
			socket.Close();
		}
		
		// These are the NTP transmit timestamp fields: whole seconds since 1900 at byte 40 and the
		// fraction at byte 44, both big-endian.
		ulong intPart = BitConverter.ToUInt32(ntpData, 40), fractPart = BitConverter.ToUInt32(ntpData, 44);
		
		intPart = SwapEndianness(intPart);
		fractPart = SwapEndianness(fractPart);
		
		// The fraction counts units of 1/2^32 second, e.g. 0x80000000 adds 500 ms.
		var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000UL);
		
		//**UTC** time
		s_NTPDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);
		
		// calculate the difference in seconds with your machine
		// 1Tick = 0.0000001 秒 = 0.1 ns
		// 0.1 * s_NtpDeviationTicks 秒, 得出 Ntp Server Utc 時間跟本地差了多少秒
		s_DeviationTicks = s_NTPDateTime.Ticks - DateTime.UtcNow.Ticks;
				
		Debug.Log( "NTP Server UTC Time : " + s_NTPDateTime.ToString() + " , Local UTC Time : "  + DateTime.Now.ToString () + " , Deviation Ticks : " + s_DeviationTicks );
	
	}
	
	/// <summary>
	/// Reverses the byte order of the low 32 bits, e.g. 0x11223344 becomes 0x44332211; higher bits
	/// are dropped.
	/// </summary>
	protected static uint SwapEndianness(ulong x)
	{		
		return (uint) (((x & 0x000000ff) << 24) +
		               ((x & 0x0000ff00) << 8) +
		               ((x & 0x00ff0000) >> 8) +
		               ((x & 0xff000000) >> 24));
	}
	
    public static DateTime ConvertUnixTime(long seconds)
    {
        return dateUnixStartTime.AddSeconds(seconds);
    }
    
    public static double GetUnixSeconds(DateTime date)
    {
        return (date - dateUnixStartTime).TotalSeconds;
    }

	public static DateTime ToServerUtcTime(DateTime date)
	{
		// 轉為 UTC 時間
		date = date.ToUniversalTime();

		// 把時間加上本地電腦時間與 Server 時間差(會自動修見時區)
        return date.AddTicks(-(s_OffsetDeviationTicks - s_DeviationTicks));
    }

	public static double ConvertTicksToSeconds( long ticks ){
		// One tick is 100 ns, so 10,000,000 ticks equal 1 second.
		return (ticks*0.0000001);
	}

    public static Season NowSeason
    {
        get
        {
            int month = Now.Month;

            // Dec–Feb is Winter, Sep–Nov is Fall, Jun–Aug is Summer, and Mar–May falls through to
            // Spring.
            if ( (month >= 12) || (month <= 2) )
                return Season.Winter;

            if ((month >= 9)&&(month <= 11))
                return Season.Fall;

            if ((month >= 6)&&(month <= 8))
                return Season.Summer;

            return Season.Spring;
        }
    }
}
