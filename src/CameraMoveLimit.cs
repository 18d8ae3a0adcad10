/*
 * Each LateUpdate, keeps this object inside axis-aligned boxes defined by the reference objects'
 * position and localScale. If the position already lies inside any box, it is left unchanged.
 * Otherwise it is clamped into the box that owns the mesh vertex nearest to it. Init hides the
 * reference objects, which then serve only as bounds.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class CameraMoveLimit : MonoBehaviour
{
    public enum LimitType
    {
        Box,
    }

    public GameObject ReferenceObject;

    public GameObject[] ReferenceObjects = new GameObject[0];
    public LimitType limitType;

    public void Init(GameObject[] obj)
    {
        ReferenceObjects = obj;
        for (int i = 0; i < ReferenceObjects.Length; i++)
        {
            // Hidden objects still provide transform and mesh data for the checks below.
            ReferenceObjects[i].SetActive(false);
        }
    }

    private void LateUpdate()
    {
        LimitPos();
    }

    public void LimitPos() {
        Vector3 pos;
        if (GetLimitPos(out pos))
        {
            transform.position = pos;
        }
    }

    private bool GetLimitPos(out Vector3 pos) {
        if (ReferenceObjects.Length != 0)
        {
            //首先判断点是否在
            for(int i = 0; i < ReferenceObjects.Length; i++)
            {
                // Clamping leaves the point unchanged only when it lies inside the box, with edges
                // counting as inside.
                if(LimitPosOfBox(this.transform.position, ReferenceObjects[i]) == this.transform.position)
                {
                    pos = transform.position;
                    return true;
                }
            }

            float minDis = int.MaxValue;
            int index = 0;

            for(int i = 0; i < ReferenceObjects.Length; i++)
            {
                Vector3[] vertices = GetObjVertices(ReferenceObjects[i].GetComponent<MeshFilter>());
                for(int j = 0; j < vertices.Length; j++)
                {
                    // Places a vertex by offsetting the object's position by the vertex times
                    // localScale, with rotation and parent scale ignored. For example, position
                    // (10,0,0), scale (4,2,2) and vertex (0.5,0.5,0.5) give (12,1,1).
                    Vector3 temp = new Vector3(ReferenceObjects[i].transform.position.x + vertices[j].x * ReferenceObjects[i].transform.localScale.x,
                        ReferenceObjects[i].transform.position.y + vertices[j].y * ReferenceObjects[i].transform.localScale.y,
                        ReferenceObjects[i].transform.position.z + vertices[j].z * ReferenceObjects[i].transform.localScale.z);

                    float dis = (this.transform.position - temp).magnitude;

                    if (minDis > dis)
                    {
                        minDis = dis;
                        index = i;
                    }
                }
            }

            // The box owning the closest vertex wins; it stays the first box if no distance is
            // smaller than the starting value.
            pos = LimitPosOfBox(transform.position, ReferenceObjects[index]);
            return true;
        }
        else
        {
            // Without boxes the method returns false and LimitPos leaves the position untouched.
            Debug.LogWarning("添加了限制脚本未设置限制大小");
            pos = Vector3.zero;
            return false;
        }
    }

    /// <summary>
    /// 对盒子的限制
    /// </summary>
    private Vector3 LimitPosOfBox(Vector3 pos, GameObject limitObj)
    {
        // The box spans center ± scale/2 on each axis. For example, center (0,0,0), scale (4,2,2)
        // and pos (5,0.5,-3) clamp to (2,0.5,-1).
        Vector3 limitedPos = pos;            //返回值
        Vector3 center = limitObj.transform.position;
        Vector3 scale = limitObj.transform.localScale;

        limitedPos = new Vector3(
            Mathf.Clamp(limitedPos.x, center.x - (scale / 2).x, center.x + (scale / 2).x),
            Mathf.Clamp(limitedPos.y, center.y - (scale / 2).y, center.y + (scale / 2).y),
            Mathf.Clamp(limitedPos.z, center.z - (scale / 2).z, center.z + (scale / 2).z)
        );
        return limitedPos;
    }

    private Vector3[] GetObjVertices(MeshFilter mf)
    {
        // Keeps the first of any duplicate vertices. The pairwise scan costs time quadratic in the
        // vertex count, and Unity's Vector3 == treats points within a tiny distance as equal.
        Vector3[] vertices = mf.mesh.vertices;
        List<Vector3> vertexList = new List<Vector3>();
        //去除重复点
        for (int i = 0; i < vertices.Length; i++)
        {
            bool isSame = false;
            for (int i1 = 0; i1 < vertexList.Count; i1++)
            {
                if (vertexList[i1] == vertices[i])
                {
                    isSame = true;
                    break;
                }
            }

            if (isSame == false)
            {
                vertexList.Add(vertices[i]);
            }
        }

        return vertexList.ToArray();
    }
}
