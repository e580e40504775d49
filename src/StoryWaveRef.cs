/// <summary>
/// Holds one wave of a story mission: its scene, location, condition, time limit and wave number.
/// </summary>
public class StoryWaveRef : ReferenceItem
{
	public string missionId;
	public int sceneNumber;
	public string locationId;
	public string sceneId;
	public string condition;
	public float timeLimit;
	public int waveNumber;
	public string wave;
	public StoryWaveRef(string id) : base(id)
	{
	}
}
