using UnityEngine;

public partial class PopupMovieHandler {

	//Shows the movie at _currentIndex and plays it; onMovieEnd runs when its clip stops
	private void addMovie()
	{
		GameObject movie = _movieObjects[_currentIndex];
		movie.SetActive(true);

		GAFInternal.Core.GAFBaseClip clip = movie.GetComponentInChildren<GAFInternal.Core.GAFBaseClip>();
		clip.on_stop_play += onMovieEnd;
		clip.play();
	}
}
