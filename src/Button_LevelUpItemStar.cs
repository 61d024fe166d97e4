/*
 * Star-count entry in the level-up list: Start rewinds and stops the animation so the stars slam
 * clip replays from its beginning, then fires the particle.
 */
using UnityEngine;

public class Button_LevelUpItemStar : Button_RubberBandBase
{
	public exSpriteFont labelStarNum;

	public Animation slamAnimation;

	public ParticleSystem slamParticle;

	private void Start()
	{
		slamAnimation.Rewind();
		slamAnimation.Stop();
		slamAnimation.Play("level_up@slate_stars");
		slamParticle.Play();
	}

	public override void UpdateUI()
	{
	}
}
