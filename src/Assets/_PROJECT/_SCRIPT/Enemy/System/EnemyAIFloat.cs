/*
 * Vertical floater that moves at 3 units per second and reverses at ceiling and floor callbacks
 * only while heading into them. It halts when it spots a target.
 */
using UnityEngine;

public class EnemyAIFloat : EnemyAIBase
{
	void Awake ()
	{
		base.Awake();
	}
	
	void Start ()
	{
		base.Start();
		
		DefaultWalk = 3f;
		_walkSpeed = DefaultWalk;
		_control2D.setVelocityY( _walkSpeed);
	}
	
	protected override void resetInRange ()
	{
		// Storing the current speed flips the later movement. For example, rising at +3 when the
		// target is spotted gives -3 once the target leaves.
		DefaultWalk = _walkSpeed;
		_walkSpeed = 0f;
		_control2D.setVelocityY( _walkSpeed);
	}
	
	protected override void resetOutRange ()
	{
        _walkSpeed = DefaultWalk*-1f;
		_control2D.setVelocityY( _walkSpeed);
	}
	
	void reverseFloat ()
    {
        if(_walkSpeed == 0f)
        {
            _walkSpeed = DefaultWalk;
        }

        _walkSpeed *= -1f;
		_control2D.setVelocityY( _walkSpeed);
	}
	
	void CCCeilingCheck ()
	{
		if( _walkSpeed > 0f) reverseFloat();
	}
	
	void CCFloorCheck ()
	{
		if( _walkSpeed < 0f) reverseFloat();
	}
}
