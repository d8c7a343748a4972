/*
 * Queues JSON packets and posts each one to GameConfig.gameUrl as a form field named Packet.
 * Callers enqueue through the instance that Start publishes via Get, which is null until Start
 * runs. Update then starts at most one send coroutine per frame, in queue order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EventStatistic : MonoBehaviour
{
	private static EventStatistic eventStatistic;  
	private Queue<Packet> queueStr = new Queue<Packet>();

	void Start () 
	{
		eventStatistic = this;
	}

	public static EventStatistic Get
	{
		get{
			return eventStatistic;
		}
	}
	
	public void AddQueueJson (string json, WWWCallBack callBack)
	{
		Packet packet = new Packet ();
		packet.json = json;
		packet.callBack = callBack;

		queueStr.Enqueue(packet);
	}

	public void Update()
	{
		if( queueStr.Count > 0 )
		{
			StartCoroutine(SendPacket(queueStr.Dequeue()));
		}
	}

	IEnumerator SendPacket(Packet packet)
	{
		WWWForm formData = new WWWForm();
		formData.AddField("Packet", packet.json);

		WWW www = new WWW(GameConfig.gameUrl, formData);

		yield return www;

		if (www.error == null) 
		{
			Logger.Log("SendPacket :success!" +  www.text);
		}
	}
}

public class Packet
{
	public string json;
	public WWWCallBack callBack;
}
