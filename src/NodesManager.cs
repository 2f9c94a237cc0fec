/*
 * NodesManager is a lazily created singleton, with creation guarded by the padlock lock. ParseData
 * must run first: it opens the SQLite database and loads every Node row into an in-memory list.
 * UpdateNode writes play count, cleared flag and stars both to that list and to the database, and
 * it unlocks the next level after a clear. GetNodeById looks nodes up by linear search.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Data;

public class NodesManager {
	private static NodesManager instance = null;	
	private static readonly object padlock = new object();
	private List<Node> nodes;
	private SqliteDatabase database;

	NodesManager() {

	}

	public static NodesManager Instance {
		get {
			lock (padlock) {
				if (instance == null) {
					instance = new NodesManager ();
				}
				return instance;
			}
		}
	}

	public void ParseData () {
		// The connection is opened once and reused by later queries, including those in
		// UpdateNode.
		if (database == null) {
			database = new SqliteDatabase (GameData.DATABASE_NAME);
		}		

		string query = "select * from Node";
		DataTable dt = database.ExecuteQuery (query);
		// Each call replaces the list with fresh rows.
		nodes = new List<Node> ();
		foreach (DataRow row in dt.Rows) {
			Node node = new Node (int.Parse (row ["id"].ToString ()), 
				System.Convert.ToBoolean (row ["locked"].ToString ()),
				int.Parse (row ["playCount"].ToString ()),
				int.Parse (row ["starRating"].ToString ()),
				System.Convert.ToBoolean (row ["cleared"].ToString ()),
				int.Parse (row ["health_on_replay"].ToString ()),
				row ["title"].ToString (),
				row ["bonus"].ToString (),
				row["icon"].ToString ());

			if (!node.Locked) {
			}

			nodes.Add (node);
		}	
	}

	public void ClearNode (int selectedLevel, int score, bool levelCleared) {

	}

	public void UpdateNode (int id, bool cleared, int stars = 0) {
		// update playCount
		Node node = GetNodeById(id);
		// A node played twice is stored with playCount 3.
		int playedCount = node.PlayedCount + 1;
		string query = "UPDATE Node SET " + "playCount=" + (playedCount) + ", " + 
			                   "cleared='" + cleared + "', " + 
			                   "starRating=" + stars + 
			                   " where id = " + id;
		// Nodes are immutable, so a rebuilt copy, always unlocked, replaces the old one.
		node = new Node (id, false, playedCount, stars, cleared, node.HealthOnReplay, node.LevelText, node.Bonus, node.Icon);
		// List position id-1 stands for the node, which assumes ids start at 1 and load in order.
		nodes [id - 1] = node;
		ConsoleApp.Log (query);
		database.ExecuteNonQuery (query);

		if (cleared) {
			Node nextNode = GetNodeById (id + 1);
			if (cleared && nextNode != null && nextNode.Locked) {
				// cleared is true here, so locked is written as 'False'.
				query = "UPDATE Node SET " + "locked='" + !cleared + "' where id = " + (id + 1);
				node = new Node (id + 1, !cleared, 0, 0, false, nextNode.HealthOnReplay, nextNode.LevelText, nextNode.Bonus, nextNode.Icon);
				// Position id holds node id+1 under the same ordering assumption.
				nodes [id] = node;
				GameData.Instance.UserLevel = node.Id;
				database.ExecuteNonQuery (query);
			}
		}
	}

	public Node GetNodeById (int id) {
		for (int i = 0; i < nodes.Count; i++) {
			if (nodes [i].Id == id) {
				return nodes [i];
			}
		}
		
		// Returns null for an unknown id. UpdateNode uses its first lookup directly, so that id
		// must exist.
		return null;
	}

	public List<Node> Nodes {
		get {
			return nodes;
		}
	}
}
