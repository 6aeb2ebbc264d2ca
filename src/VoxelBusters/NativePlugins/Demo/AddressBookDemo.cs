/*
 * Declares an address book demo on NPDisabledFeatureDemo with a 50-contact render limit, 150-unit
 * rows, and fields for contacts, pictures and a scroll view.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins.Demo
{
	public class AddressBookDemo : NPDisabledFeatureDemo
	{
		#region Fields

		private readonly int	m_maxContactsToRender		= 50;
		private readonly float	m_eachRowHeight				= 150f;

		private float						m_eachColumnWidth;
		private AddressBookContact[]		m_contactsInfo;
		private Texture[]					m_contactPictures;

		private Utility.GUIScrollView			m_contactsScrollView;

		#endregion
	}
}
