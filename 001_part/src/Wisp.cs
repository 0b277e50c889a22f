/*
 * Base for wisps that adds a lives counter, which IsAlive reads as alive above zero, plus three
 * colour settings.
 */
using UnityEngine;
				
public class Wisp : Entity
{
	protected int _lives;
	public Color _materialEndColor;
	public Color lightBeginColor;
	public Color lightEndColor;
	
	public int Lives
	{
		get{return _lives;}
		set{_lives = value;}
	}
	
	public override void Awake()
	{
		base.Awake();
	}

	public bool IsAlive()
	{
		return _lives > 0;
	}
}
