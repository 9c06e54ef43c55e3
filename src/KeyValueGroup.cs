using System;
using System.Collections.Generic;

// A group of player keys saved to the cloud as one JSON value.
[Serializable]
public class KeyValueGroup {
    [Serializable]
    public class KeyValue {
        public string key;
        public string value;
    }

    public string groupKey;
    public List<KeyValue> groupedKeyValues = new List<KeyValue>();

    public void storeKeyAndValue (string key) {
        KeyValue pair = new KeyValue();
        pair.key = key;
        pair.value = EconomyController.playerStringForKey(key);
        groupedKeyValues.Add(pair);
    }
}
