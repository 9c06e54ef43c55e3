/*
 * Keeps a tick offset between network time and the device's UTC clock. Bootstrap cleans up the
 * server list and starts query on a worker thread. query tries each NTP server in order and then
 * the HTTP endpoint, and the first answer goes through setServerTime. UtcTime reads the offsets
 * with Interlocked calls because the worker thread writes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

// Network time: asks the configured NTP servers, then the HTTP fallback. Until one answers, the
// device's UTC clock is used. The debug offset (time travel) is added either way.
public static class CloudTime {
    const int timeoutMilliseconds = 3000;
    /// <summary>
    /// These keys are matched, after lowercasing, against the entries of a decoded JSON object to
    /// find a time value.
    /// </summary>
    static readonly string[] timeFields = { "unixtime", "timestamp", "utc_datetime", "datetime", "utc", "time", "now", "currentdatetime" };
    static long serverOffsetTicks = 0;
    static long debugOffsetTicks = 0;
    static volatile bool isReady = false;
    static volatile bool isQuerying = false;

    public static void Bootstrap (List<string> ntpServers, string httpFallbackEndpoint) {
        // Prevents a second worker while one is running, and any new query once a time is set.
        // After a query gets no answer, both flags are false again, so Bootstrap can retry.
        if (isReady || isQuerying) {
            return;
        }
        List<string> servers = new List<string>();
        if (ntpServers != null) {
            for (int i = 0; i < ntpServers.Count; i++) {
                if (!string.IsNullOrWhiteSpace(ntpServers[i])) {
                    servers.Add(ntpServers[i].Trim());
                }
            }
        }
        string fallback = string.IsNullOrWhiteSpace(httpFallbackEndpoint) ? null : httpFallbackEndpoint.Trim();
        if (servers.Count == 0 && fallback == null) {
            MDebug.LogWarning("[CLOUDTIME] no time servers configured; using the device clock");
            return;
        }
        MDebug.LogBlue("[CLOUDTIME] asking " + servers.Count + " NTP server(s)" + (fallback != null ? " and the HTTP fallback" : string.Empty));
        isQuerying = true;
        // The task is not awaited; askNtp and askHttp turn every failure into null, and the
        // finally block in query always clears the querying flag.
        Task.Run(() => query(servers, fallback));
    }

    static void query (List<string> servers, string fallback) {
        try {
            for (int i = 0; i < servers.Count; i++) {
                DateTime? time = askNtp(servers[i]);
                // The first server that answers wins, and later servers are never asked.
                if (time.HasValue) {
                    setServerTime(time.Value);
                    return;
                }
            }
            if (fallback != null) {
                DateTime? time = askHttp(fallback);
                if (time.HasValue) {
                    setServerTime(time.Value);
                }
            }
        } finally {
            isQuerying = false;
        }
    }

    static void setServerTime (DateTime utc) {
        // The time is stored as a difference, not an absolute time, so UtcTime keeps advancing
        // with the device clock: a server 5 s ahead of the device gives an offset of +5 s. The
        // offset is written before isReady, so a reader that sees ready also sees the offset.
        Interlocked.Exchange(ref serverOffsetTicks, (utc - DateTime.UtcNow).Ticks);
        isReady = true;
    }

    static DateTime? askNtp (string server) {
        try {
            string host = server;
            int port = 123;
            int colon = server.LastIndexOf(':');
            // The name is split only when it has exactly one colon and that colon is not first, so
            // "host:1234" uses port 1234 while an address with several colons is used whole on
            // port 123. A bad port number throws and ends as null.
            if (colon > 0 && server.IndexOf(':') == colon) {
                host = server.Substring(0, colon);
                port = int.Parse(server.Substring(colon + 1), CultureInfo.InvariantCulture);
            }
            byte[] request = new byte[48];
            request[0] = 0x1B;
            using (UdpClient client = new UdpClient()) {
                // Receive waits at most 3 s, then throws, and the server is skipped.
                client.Client.ReceiveTimeout = timeoutMilliseconds;
                client.Connect(host, port);
                DateTime sent = DateTime.UtcNow;
                client.Send(request, request.Length);
                IPEndPoint from = null;
                byte[] reply = client.Receive(ref from);
                DateTime received = DateTime.UtcNow;
                // A reply shorter than the standard 48-byte packet cannot hold the transmit
                // timestamp.
                if (reply.Length < 48) {
                    return null;
                }
                // Bytes 40 to 47 hold the server's transmit time as big-endian whole seconds since
                // 1900 followed by a 32-bit fraction of a second. A seconds field of zero counts
                // as no time given.
                ulong seconds = (ulong)reply[40] << 24 | (ulong)reply[41] << 16 | (ulong)reply[42] << 8 | reply[43];
                ulong fraction = (ulong)reply[44] << 24 | (ulong)reply[45] << 16 | (ulong)reply[46] << 8 | reply[47];
                if (seconds == 0) {
                    return null;
                }
                // The fraction divided by 2^32 is the part of a second, so a fraction of
                // 0x80000000 adds 500 ms.
                double milliseconds = seconds * 1000.0 + fraction * 1000.0 / 4294967296.0;
                DateTime transmit = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);
                // Half the measured round trip is added to cover the reply's travel time: a 200 ms
                // round trip adds 100 ms.
                return transmit.AddTicks((received - sent).Ticks / 2);
            }
        } catch (Exception) {
            return null;
        }
    }

    static DateTime? askHttp (string url) {
        try {
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) {
                url = "http://" + url;
            }
            using (HttpClient client = new HttpClient()) {
                // Twice the UDP timeout, which is 6 s.
                client.Timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds * 2);
                using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult()) {
                    if (!response.IsSuccessStatusCode) {
                        return null;
                    }
                    // A time found in the body wins, and the response's Date header is used only
                    // when the body has none.
                    DateTime? fromBody = parseTime(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    if (fromBody.HasValue) {
                        return fromBody;
                    }
                    if (response.Headers.Date.HasValue) {
                        return response.Headers.Date.Value.UtcDateTime;
                    }
                }
            }
        } catch (Exception) {
        }
        // Every failure, whether from the network or from parsing, ends here as null.
        return null;
    }

    static DateTime? parseTime (object value) {
        if (value is double) {
            double number = (double)value;
            // Numbers below 1e9 are rejected. Numbers above 1e11 are read as milliseconds and the
            // rest as seconds, so 1.5e9 and 1.5e12 name the same instant.
            if (number < 1e9) {
                return null;
            }
            return number > 1e11 ? DateTime.UnixEpoch.AddMilliseconds(number) : DateTime.UnixEpoch.AddSeconds(number);
        }
        string text = value as string;
        if (text != null) {
            text = text.Trim();
            double number;
            // Numeric text is tried first, so "1500000000" is read as Unix seconds and never
            // reaches the date parser.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
                return parseTime(number);
            }
            DateTimeOffset parsed;
            // Text without a time zone is taken as UTC.
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parsed)) {
                return parsed.UtcDateTime;
            }
            // Only a decoded result that is not a string is retried, which stops the recursion
            // when a JSON string decodes back to a string.
            object decoded = GenericsJSONParser.JsonDecode(text);
            if (decoded != null && !(decoded is string)) {
                return parseTime(decoded);
            }
            return null;
        }
        Dictionary<string, object> table = value as Dictionary<string, object>;
        if (table != null) {
            foreach (KeyValuePair<string, object> pair in table) {
                // The first matching entry that parses wins, in the dictionary's own order; a
                // matching key whose value does not parse is skipped.
                if (Array.IndexOf(timeFields, pair.Key.ToLowerInvariant()) >= 0) {
                    DateTime? time = parseTime(pair.Value);
                    if (time.HasValue) {
                        return time;
                    }
                }
            }
        }
        return null;
    }

    public static bool IsReady () {
        return isReady;
    }

    public static DateTime UtcTime () {
        // Both offsets are read atomically because the worker thread may be writing the server
        // offset at the same moment. Before any answer, the server offset is 0, so this is the
        // device clock plus the debug offset.
        long ticks = Interlocked.Read(ref serverOffsetTicks) + Interlocked.Read(ref debugOffsetTicks);
        return DateTime.UtcNow.AddTicks(ticks);
    }

    public static void incrementDebugTime (int seconds) {
        // Negative seconds move time back, and the offset builds up across calls until
        // resetDebugTime clears it.
        Interlocked.Add(ref debugOffsetTicks, TimeSpan.TicksPerSecond * seconds);
    }

    public static void resetDebugTime () {
        Interlocked.Exchange(ref debugOffsetTicks, 0);
    }
}
