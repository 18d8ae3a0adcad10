/*
 * Holds a map's named scene-animation objects and special points. It builds interaction markers
 * from a JSON string by cloning a "posTemp" child into InteractionPos components. Each frame it
 * passes the markers' world positions to a callback, if one is set. It also shows the tips of
 * unoccupied markers on any mouse button press or on a new touch. GetInteractionInfo with no data
 * returns the markers from the last parse. Called with data, it rebuilds the animation lists and
 * the marker array.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
	public string mapName;
	[SerializeField] private StringGameObjectDictionary sceneAnim;
	[SerializeField] private StringGameObjectDictionary specialPoint;

	/// <summary>
	/// These lists are filled by GetInteractionInfo. The name lookups return null when no entry
	/// matches.
	/// </summary>
	private List<SpecialPointAndSceneAnimData> sceneAnimDataList;
	private List<SpecialPointAndSceneAnimData> specialPointDataList;

	private void Awake()
	{
		sceneAnimDataList = new List<SpecialPointAndSceneAnimData>();
		specialPointDataList = new List<SpecialPointAndSceneAnimData>();
	}

	InteractionPos[] m_ArrInteractionPos;
	System.Action<Vector3[]> m_ActSysPos;
	private void Update()
	{
		SysPos();
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			ShowAllInteracionPos();
		}
		// onTap makes one continuous touch show the tips only once. It resets when all fingers
		// lift, whereas the mouse triggers on every button press.
		if(Input.touchCount >= 1)
		{
			if (!onTap)
			{
				onTap = true;
				ShowAllInteracionPos();
			}
		}
		else if(Input.touchCount == 0)
		{
			if (onTap)
			{
				onTap = false;
			}
		}
	}
	void SysPos()
	{
		if (m_ActSysPos == null)
		{
			return;
		}
		if (m_ArrInteractionPos == null || m_ArrInteractionPos.Length == 0)
		{
			return;
		}
		// Positions follow the order of m_ArrInteractionPos, so index i in the callback matches
		// marker i.
		Vector3[] arr = new Vector3[m_ArrInteractionPos.Length];
		for (int i = 0; i < m_ArrInteractionPos.Length; i++)
		{
			arr[i] = m_ArrInteractionPos[i].transform.position;
		}
		if(m_ActSysPos != null)
		{
			m_ActSysPos(arr);
		}
	}

	public GameObject GetSceneAnim(string name)
	{
		return sceneAnim[name];
	}
	public GameObject GetSpecialPoint(string name)
	{
		return specialPoint[name];
	}
	public SpecialPointAndSceneAnimData GetSceneAnimData(string name)
	{
		return sceneAnimDataList.Find((SpecialPointAndSceneAnimData data) => data.name == name);
	}
	public SpecialPointAndSceneAnimData GetSpecialPointData(string name)
	{
		return specialPointDataList.Find((SpecialPointAndSceneAnimData data) => data.name == name);
	}

	public InteractionPos[] GetInteractionInfo(string data = "")
	{
		if (string.IsNullOrEmpty(data))
		{
			return m_ArrInteractionPos;
		}
		else
		{
			// Clearing first makes each parse replace the previous animation data instead of
			// adding to it.
			sceneAnimDataList.Clear();
			specialPointDataList.Clear();
			JSONObject json = JSONObject.Create(data);

			for (int i = 0; i < json["specialPoint"].Count; i++)
			{
				SpecialPointAndSceneAnimData pointData = new SpecialPointAndSceneAnimData();
				pointData.name = json["specialPoint"][i]["name"].str;
				pointData.stopAnim = json["specialPoint"][i]["stopAnim"].str;
				pointData.anim = json["specialPoint"][i]["anim"].str;
				specialPointDataList.Add(pointData);
			}

			JSONObject jsonSceneAnim = json["sceneAnimInfo"];
			for (int i = 0; i < jsonSceneAnim.Count; i++)
			{
				SpecialPointAndSceneAnimData animData = new SpecialPointAndSceneAnimData();
				animData.name = jsonSceneAnim[i]["name"].str;
				animData.stopAnim = jsonSceneAnim[i]["stopAnim"].str;
				animData.anim = jsonSceneAnim[i]["anim"].str;
				sceneAnimDataList.Add(animData);
			}

			Transform m_AllPos = transform.Find("AllPos");
			GameObject m_PosTemp = transform.Find("posTemp").gameObject;
			// Instantiate copies the active state, so the template is enabled for cloning and
			// disabled again afterwards to keep the template itself hidden.
			m_PosTemp.SetActive(true);


			JSONObject jsonArr = json["point"];
			m_ArrInteractionPos = new InteractionPos[jsonArr.Count];
			for (int i = 0; i < jsonArr.Count; i++)
			{
				GameObject posInteraction = Instantiate(m_PosTemp);
				int id = (int)jsonArr[i]["id"].i;
				string animName = jsonArr[i]["animName"].str;
				JSONObject jsonPos = jsonArr[i]["pos"];
				JSONObject jsonRotate = jsonArr[i]["rotate"];
				// The integer posType from the JSON is cast directly to the enum. It decides how
				// the "pos" field is read.
				PosType posType = (PosType)(int)jsonArr[i]["posType"].i;
				string sceneAnim = "";
				string posName = "";
				// For a Map marker, "pos" is an object with x, y and z set relative to AllPos, and
				// posName stays empty. Otherwise "pos" is a special-point name, the marker sits at
				// zero offset under that point's POIPos child, and sceneAnim stays empty.
				if (posType == PosType.Map)
				{
					Vector3 pos = new Vector3(jsonPos["x"].f, jsonPos["y"].f, jsonPos["z"].f);
					Vector3 rotate = new Vector3(jsonRotate["x"].f, jsonRotate["y"].f, jsonRotate["z"].f);
					posInteraction.transform.SetParent(m_AllPos);
					posInteraction.transform.localPosition = pos;
					posInteraction.transform.localEulerAngles = rotate;
					sceneAnim = jsonArr[i]["sceneAnim"].str;
				}
				else
				{
					posName = jsonArr[i]["pos"].str;
					posInteraction.transform.SetParent(specialPoint[posName].transform.Find("POIPos"));
					posInteraction.transform.localPosition = Vector3.zero;
					posInteraction.transform.localEulerAngles = Vector3.zero;
				}
				// animPos and animRotate are read for both marker kinds. They are stored on the
				// marker and are separate from its own transform.
				Vector3 animPos = new Vector3(jsonArr[i]["animPos"]["x"].f, jsonArr[i]["animPos"]["y"].f, jsonArr[i]["animPos"]["z"].f);
				Vector3 animRotate = new Vector3(jsonArr[i]["animRotate"]["x"].f, jsonArr[i]["animRotate"]["y"].f, jsonArr[i]["animRotate"]["z"].f);
				m_ArrInteractionPos[i] = posInteraction.GetComponent<InteractionPos>();
				// The numeric JSON id is passed on as a string. This goes through the int cast
				// above, so a value such as 7 becomes "7".
				m_ArrInteractionPos[i].Init(id.ToString(), animName, posType, posName,sceneAnim, animPos, animRotate);
			}
			m_PosTemp.SetActive(false);
			return m_ArrInteractionPos;
		}
	}

	bool onTap;
	public void ShowAllInteracionPos()
	{
		if (m_ArrInteractionPos == null)
		{
			return;
		}
		foreach (var item in m_ArrInteractionPos)
		{
			// Occupied markers are skipped, so their buttons stay hidden.
			if (!item.IsHavePlayer)
			{
				item.ShowTip();
			}
		}
	}
}
