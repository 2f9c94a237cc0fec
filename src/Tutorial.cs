/// <summary>
/// Holds a tutorial step's id, description and finished flag, each set only by the constructor;
/// ToString prints all three.
/// </summary>
public class Tutorial
{
	
	public Tutorial(int id, string description, bool finished)
	{
		Id = id;
		Description = description;
	    Finished = finished;
	}

    public int Id { get; private set; }
    public string Description { get; private set; }
    public bool Finished {get; private set; }
		
	public override string ToString()
	{
		return string.Format("[Tutorial: Id={0}, Description={1}, Finished={2}]",Id, Description, Finished);
	}
}
