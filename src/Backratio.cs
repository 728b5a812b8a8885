/*
 * Lists cloud flow choices and movement modes: straight, or circular in one axis pair, either way.
 */
using UnityEngine;

public enum eCloudFlowBehavior
{
	SwitchLeftRight, 
	FlowTheSameWay
}

public enum eMoveMethod
{
	LeftRight, 
	UpDown, 

	CircularXY_Clockwise, 
	CircularXY_CounterClockwise, 

	CircularXZ_Clockwise, 
	CircularXZ_CounterClockwise, 

	CircularYZ_Clockwise, 
	CircularYZ_CounterClockwise
}
