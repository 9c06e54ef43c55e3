/*
 * Routes named notifications to callbacks registered by GameObjects. addObserver wraps a plain or
 * a note-taking callback in an Observer stored under that name. postNotification calls every live
 * observer for the name in registration order, and removeObserver drops all of one owner's
 * observers for one name. Observers whose owner has been destroyed are dropped on the next post of
 * their name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Observers are kept per notification name (matched regardless of case) with the GameObject that owns them.
public class NotificationServer {

	private class Observer {
		public GameObject owner;
		public Action callback;
		/// <summary>
		/// Exactly one of callback and noteCallback is set; postNotification prefers callback, so a
		/// plain observer never receives the note.
		/// </summary>
		public Action<object> noteCallback;
	}

	private static NotificationServer sharedInstance;

	public static NotificationServer instance {
		get {
			if (sharedInstance == null) {
				sharedInstance = new NotificationServer();
			}
			return sharedInstance;
		}
	}

	private readonly Dictionary<string, List<Observer>> observers = new Dictionary<string, List<Observer>>(StringComparer.OrdinalIgnoreCase);

	public void addObserver(GameObject owner, string name, Action cb) {
		add(owner, name, new Observer { owner = owner, callback = cb });
	}

	public void addObserver(GameObject owner, string name, Action<object> cb) {
		add(owner, name, new Observer { owner = owner, noteCallback = cb });
	}

	private void add(GameObject owner, string name, Observer observer) {
		// A null name, or an observer with neither callback, is ignored silently.
		if (name == null || (observer.callback == null && observer.noteCallback == null)) return;
		List<Observer> list;
		if (!observers.TryGetValue(name, out list)) {
			list = new List<Observer>();
			observers[name] = list;
		}
		// The same delegate added again for the same owner is kept once.
		for (int i = 0; i < list.Count; i++) {
			Observer o = list[i];
			if (ReferenceEquals(o.owner, owner) && Equals(o.callback, observer.callback) && Equals(o.noteCallback, observer.noteCallback)) {
				return;
			}
		}
		list.Add(observer);
	}

	public void removeObserver(GameObject owner, string name) {
		List<Observer> list;
		if (name == null || !observers.TryGetValue(name, out list)) return;
		// Removes both plain and note-taking observers of that owner under this name; its
		// observers under other names stay.
		list.RemoveAll(o => ReferenceEquals(o.owner, owner));
	}

	public void postNotification(string notification, object note = null) {
		List<Observer> list;
		if (notification == null || !observers.TryGetValue(notification, out list)) return;
		// Unity's == treats destroyed GameObjects as null, so this prunes observers whose owner is
		// gone.
		list.RemoveAll(o => o.owner == null);
		// Callbacks may add or remove observers, so the list is walked over a copy.
		Observer[] snapshot = list.ToArray();
		for (int i = 0; i < snapshot.Length; i++) {
			Observer o = snapshot[i];
			// Observers removed by an earlier callback in this post are skipped; ones added during
			// it are first called on the next post.
			if (o.owner == null || !list.Contains(o)) continue;
			try {
				if (o.callback != null) {
					o.callback();
				} else {
					o.noteCallback(note);
				}
			} catch (Exception e) {
				// A throwing observer is logged, and the remaining observers still run.
				MDebug.LogError("[NOTIFICATION] " + notification + " observer failed: " + e);
			}
		}
	}
}
