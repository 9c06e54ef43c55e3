/*
 * Keeps signed ticket transactions keyed by a random id, in insertion order. The balance is
 * recomputed by summing them on every read. Saving writes id:amount pairs, which merging reads
 * back while skipping ids already present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// Ticket ledger: every transaction has its own id, so merging another copy (cloud, other device)
// adds only the transactions this copy has not seen and never counts one twice.
public class MightyCurrency {
    readonly Dictionary<string, int> transactions = new Dictionary<string, int>();
    readonly List<string> order = new List<string>();

    /// <summary>
    /// Recomputed on each read: for example, +50, -20 and +5 give 35.
    /// </summary>
    public int Total {
        get {
            int total = 0;
            for (int i = 0; i < order.Count; i++) {
                total += transactions[order[i]];
            }
            return total;
        }
    }

    public void AddTransaction (int amount) {
        // A zero amount creates no entry.
        if (amount == 0) {
            return;
        }
        // The "N" format gives 32 hex digits with no hyphens, so ids contain neither ':' nor ';'.
        add(Guid.NewGuid().ToString("N"), amount);
    }

    void add (string id, int amount) {
        if (transactions.ContainsKey(id)) {
            return;
        }
        transactions[id] = amount;
        order.Add(id);
    }

    public string SaveToString () {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < order.Count; i++) {
            if (i > 0) {
                sb.Append(';');
            }
            // Amounts are written in invariant culture, so the minus sign and digits read back the
            // same on any device.
            sb.Append(order[i]).Append(':').Append(transactions[order[i]].ToString(CultureInfo.InvariantCulture));
        }
        return sb.ToString();
    }

    public void MergeString (string saved) {
        if (string.IsNullOrEmpty(saved)) {
            return;
        }
        string[] entries = saved.Split(';');
        for (int i = 0; i < entries.Length; i++) {
            // Splits at the last colon and rejects a colon at position 0, so every entry needs a
            // non-empty id. Entries with unreadable amounts are logged and skipped, and the rest
            // still merge.
            int split = entries[i].LastIndexOf(':');
            int amount;
            if (split < 1 || !int.TryParse(entries[i].Substring(split + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out amount)) {
                MDebug.LogWarning("[TICKETS] skipping unreadable transaction '" + entries[i] + "'");
                continue;
            }
            add(entries[i].Substring(0, split).Trim(), amount);
        }
    }
}
