/*
 * Builds three pools (ground tiles, cubes and diamonds) from inspector prefabs on a single object
 * that survives scene loads, and hands pooled objects out through the static SharedInstance. Each
 * getter takes the next object at a fixed height and rotation, names it with one running counter,
 * and returns null when the pool reports no object. inactivateAll deactivates every pooled object
 * and restarts the counter. The query methods scan only the ground and cube pools for active,
 * correctly tagged objects, optionally filtered by horizontal distance from a point.
 */
using System;
using System.Collections;
using EZObjectPools;
using UnityEngine;


public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler SharedInstance;

    /// <summary>
    /// Created only in Awake, so calling a getter before Awake dereferences a null pool and throws
    /// NullReferenceException.
    /// </summary>
    private EZObjectPool objectPool_ground, objectPool_cubes, objectPool_diamonds;


    public GameObject groundPrefab;
    public GameObject cubePrefab;
    public GameObject diamondPrefab;
    /// <summary>
    /// One counter is shared by all three getters, so names stay unique across kinds within a
    /// round: getGround, getCube, getGround gives Ground_0, Cube_1, Ground_2.
    /// </summary>
    public int counter;


    public void Awake()
    {
        // The first instance claims the slot and any later copy destroys itself and stops here.
        if (SharedInstance == null)
            SharedInstance = this;
        else if (SharedInstance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Keeps the surviving instance across scene loads, so SharedInstance stays valid after a
        // new scene loads.
        DontDestroyOnLoad(gameObject);


        objectPool_ground = EZObjectPool.CreateObjectPool(
            groundPrefab,
            "Pool-Ground",
            50, // initial pool size
            true, // allow growth if pool empties
            true,
            false
        );

        objectPool_cubes = EZObjectPool.CreateObjectPool(
        cubePrefab,
        "Pool-Cube",
        30, // initial pool size
        true, // allow growth if pool empties
        true,
        false
    );

        objectPool_diamonds = EZObjectPool.CreateObjectPool(
            diamondPrefab,
            "Pool-Diamonds",
            5, // initial pool size
            true, // allow growth if pool empties
            true,
            false
        );

        counter = 0;
    }

    public GameObject getGround()
    {
        GameObject obj = null;
        // Ground tiles come out at y = -100 turned -90 degrees on X, and callers must reposition
        // them; on failure this method returns null instead of the out value.
        bool found = objectPool_ground.TryGetNextObject(Vector3.up * -100, Quaternion.Euler(-90, 0, 0), out obj);
        if (found)
        {
            obj.name = "Ground_" + counter;
            // The counter advances only when an object was actually handed out.
            counter++;
            return obj;
        }
        return null;
    }

    public GameObject getCube()
    {
        GameObject obj = null;
        // Cubes come out at y = 100 with +90 degrees on X, unlike ground and diamonds.
        bool found = objectPool_cubes.TryGetNextObject(Vector3.up * 100, Quaternion.Euler(90, 0, 0), out obj);
        if (found)
        {
            obj.name = "Cube_" + counter;
            counter++;
            return obj;
        }
        return null;
    }

    public GameObject getDiamond()
    {
        GameObject obj = null;
        bool found = objectPool_diamonds.TryGetNextObject(Vector3.up * 120, Quaternion.Euler(-90, 0, 0), out obj);
        if (found)
        {
            obj.name = "Diamond_" + counter;
            counter++;
            return obj;
        }
        return null;
    }

    public void inactivateAll()
    {
        inactivateGrounds();
        inactivateCubes();
        inactivateDiamonds();
        // Restarting at 0 means names from the next round repeat those of objects already handed
        // out earlier.
        counter = 0;
    }

    public void inactivateGrounds()
    {

        // Walks the whole pool list, including objects that are already inactive.
        foreach (GameObject obj in objectPool_ground.ObjectList)
        {
            obj.SetActive(false);
        }
    }

    public void inactivateCubes()
    {

        foreach (GameObject obj in objectPool_cubes.ObjectList)
        {
            obj.SetActive(false);
        }
    }

    public void inactivateDiamonds()
    {

        foreach (GameObject obj in objectPool_diamonds.ObjectList)
        {
            obj.SetActive(false);
        }
    }

    public ArrayList GetAllActiveGrounds()
    {
        ArrayList lst = new ArrayList();
        foreach (GameObject obj in objectPool_ground.ObjectList)
        {
            // activeSelf reads the object's own flag and ignores inactive parents; objects whose
            // tag differs from "Ground" are skipped even if active.
            if (obj.tag.Equals("Ground") && obj.gameObject.activeSelf)
            {
                lst.Add(obj.gameObject);
            }
        }
        return lst;
    }

    public ArrayList GetAllActiveBlocks()
    {
        ArrayList lst = new ArrayList();
        foreach (GameObject obj in objectPool_cubes.ObjectList)
        {
            if (obj.tag.Equals("Block") && obj.gameObject.activeSelf)
            {
                lst.Add(obj.gameObject);
            }
        }
        return lst;
    }


    public ArrayList getAllActiveObjects()
    {
        ArrayList lst = new ArrayList();
        // Grounds are added before blocks, so the list is ordered by kind.
        foreach (GameObject g in GetAllActiveGrounds())
        {
            lst.Add(g);
        }

        foreach (GameObject g in GetAllActiveBlocks())
        {
            lst.Add(g);
        }

        return lst;

    }

    public ArrayList getActiveGroundCoordinates()
    {
        ArrayList temp = new ArrayList();

        foreach (GameObject obj in GetAllActiveGrounds())
        {
            // Positions go into the ArrayList as boxed Vector3 values in world space.
            temp.Add(obj.transform.position);
        }

        return temp;
    }

    public ArrayList getActiveGroundCoordinates(Vector3 center, float radius)
    {
        ArrayList temp = new ArrayList();

        foreach (GameObject obj in GetAllActiveGrounds())
        {
            // Objects below y = -1 are left out before any distance test.
            if (obj.transform.position.y < -1)
                continue;
            Vector3 vec1 = center; vec1.y = 0;
            Vector3 vec2 = obj.transform.position; vec2.y = 0;
            // Distance is measured in the XZ plane with both y values zeroed, and the bound is
            // strict: center (0,5,0), tile at (3,0,4) gives 5, excluded for radius 5, included for
            // radius 6 as (3,15,4).
            if (Vector3.Distance(vec1, vec2) < radius)
            {
                Vector3 vect = obj.transform.position; vect.y = 15f;
                temp.Add(vect);
            }

        }

        return temp;
    }

    public ArrayList getActiveBlockCoordinates(Vector3 center, float radius)
    {
        ArrayList temp = new ArrayList();

        foreach (GameObject obj in GetAllActiveBlocks())
        {
            if (obj.transform.position.y < -1)
                continue;
            Vector3 vec1 = center; vec1.y = 0;
            Vector3 vec2 = obj.transform.position; vec2.y = 0;
            if (Vector3.Distance(vec1, vec2) < radius)
            {
                // Unlike the ground overload, block positions keep their real y.
                Vector3 vect = obj.transform.position;
                temp.Add(vect);
            }

        }

        return temp;
    }
}
