/*
 * Pairs a point value with a display color, which defaults to green when only points are given.
 */
using UnityEngine;

public class ScoreInfo
{
	public int points;
	public Color scoreColor;
	
	public ScoreInfo(int points)
	{
		this.points = points;
		scoreColor = Color.green;
	}
	
	public ScoreInfo(int points, Color scoreColor)
	{
		this.points = points;
		this.scoreColor = scoreColor;
	}
}
