/*
 * Declares an empty cloud services demo built on NPDisabledFeatureDemo.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins.Demo
{
	public class CloudServicesDemo : NPDisabledFeatureDemo
	{

	}
}
