/*
 * Gives a scroll-list item access to its own node in a linked list of item GameObjects, so it can
 * reach its own GameObject, its neighbours' GameObjects or their components. Every lookup assumes
 * Init or the ListNode setter has already set the node.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CCCScrollAreaItemBase : MonoBehaviour
{
	LinkedListNode<GameObject> m_ListNode;
	
	public LinkedListNode<GameObject> ListNode
	{
		get 
		{ 
			return m_ListNode; 
		}
		set
		{
			m_ListNode = value;
		}
	}
	
	public virtual void Init( LinkedListNode<GameObject> _ListNode )
	{
		m_ListNode = _ListNode;
	}
	
	public GameObject GetCurrent()
	{
		// If no node has been set, this and every neighbour getter throw a NullReferenceException,
		// because the node is dereferenced before any check.
		return m_ListNode.Value;
	}
	
	public GameObject GetPrev()
	{
		if( m_ListNode.Previous != null )
			return m_ListNode.Previous.Value;
		return null;
	}
	
	public GameObject GetNext()
	{
		if( m_ListNode.Next != null )
			return m_ListNode.Next.Value;
		return null;
	}
	
	public T GetCurrent<T>() where T : MonoBehaviour
	{
		return m_ListNode.Value.GetComponent< T >();
	}
	
	public T GetPrev<T>() where T : MonoBehaviour
	{
		// Returns null at the head of the list; for the generic forms it also returns null when
		// the neighbour has no T component.
		if( m_ListNode.Previous != null )
			return m_ListNode.Previous.Value.GetComponent< T >();
		return null;
	}
	
	public T GetNext<T>() where T : MonoBehaviour
	{
		if( m_ListNode.Next != null )
			return m_ListNode.Next.Value.GetComponent< T >();
		return null;
	}
}
