using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public delegate void TutorialEvent(bool pauseGamePlay);

/// <summary>
/// Keeps the Tutorial rows and shows the hint of one tutorial at a time at a world position.
/// Showing a hint raises START(true), which stops the enemy spawner; completing a shown tutorial
/// saves it as finished and raises END(false), which restarts it. Tutorial 2 has no caller that
/// completes it, so it completes itself dragHintTime seconds after it is shown.
/// </summary>
public class TutorialHandler : MonoBehaviour
{
    private static TutorialHandler _instance;

    public static event TutorialEvent START;
    public static event TutorialEvent END;

    [SerializeField]
    private GameObject hint;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private float dragHintTime = 3f;

    private Dictionary<int, Tutorial> tutorials;

    // Ids shown since their START; only these raise END on completion, so START and END stay paired.
    private List<int> started = new List<int>();

    private int shownId;

    private UnityEngine.Transform shownItem;

    private SqliteDatabase database;

    public static TutorialHandler Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    public void Initialize()
    {
        database = new SqliteDatabase(GameData.DATABASE_NAME);
        DataTable table = database.ExecuteQuery("select * from Tutorial");
        tutorials = new Dictionary<int, Tutorial>();
        foreach (DataRow row in table.Rows)
        {
            int id = int.Parse(row["id"].ToString());
            tutorials[id] = new Tutorial(id, row["description"].ToString(), Convert.ToBoolean(row["finished"].ToString()));
        }
    }

    /// <summary>
    /// Null when the tutorial is finished or unknown.
    /// </summary>
    public Tutorial GetUnfinishedTutorialById(int id)
    {
        Tutorial tutorial;
        if (tutorials.TryGetValue(id, out tutorial) && !tutorial.Finished)
        {
            return tutorial;
        }
        return null;
    }

    /// <summary>
    /// Shows the hint at the position with its description; a given item (a copy made for the hint)
    /// is placed there too, and destroyed when the hint goes. A finished tutorial shows nothing.
    /// </summary>
    public void DisplayUI(int id, Vector3 position, UnityEngine.Transform item = null)
    {
        Tutorial tutorial = GetUnfinishedTutorialById(id);
        if (tutorial == null)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
            return;
        }

        RemoveItem();
        shownId = id;
        hint.transform.position = position;
        hint.SetActive(true);
        descriptionText.text = tutorial.Description;
        if (item != null)
        {
            item.SetParent(hint.transform, true);
            item.position = position;
            shownItem = item;
        }

        if (!started.Contains(id))
        {
            started.Add(id);
        }
        if (id == 2)
        {
            CancelInvoke("CompleteDragHint");
            Invoke("CompleteDragHint", dragHintTime);
        }

        if (START != null)
        {
            START(true);
        }
    }

    private void CompleteDragHint()
    {
        Complete(2);
    }

    /// <summary>
    /// Only the first call for a tutorial does anything, since every tutorial-1 enemy calls it.
    /// </summary>
    public void Complete(int id)
    {
        Tutorial tutorial = GetUnfinishedTutorialById(id);
        if (tutorial == null)
        {
            return;
        }

        tutorials[id] = new Tutorial(tutorial.Id, tutorial.Description, true);
        database.ExecuteNonQuery("UPDATE Tutorial SET finished = 'True' WHERE id = @id", new Dictionary<string, object> { { "@id", id } });

        Hide(id);

        if (started.Remove(id) && END != null)
        {
            END(false);
        }
    }

    /// <summary>
    /// Hides the hint if it is this tutorial's; the tutorial stays unfinished.
    /// </summary>
    public void Hide(int id)
    {
        if (shownId != id)
        {
            return;
        }
        shownId = 0;
        hint.SetActive(false);
        RemoveItem();
    }

    private void RemoveItem()
    {
        if (shownItem != null)
        {
            Destroy(shownItem.gameObject);
        }
        shownItem = null;
    }
}
