/// <summary>
/// Told by a MovieController when its movie has finished.
/// </summary>
public interface IMovieListener {
	void HandleMovieFinished();
}
