/*
 * Static helpers for a Unity game: random numbers, lenient string-to-number parsing, raycast
 * distances, and loading and instantiating Resources assets. The methods share no state; the array
 * overload of getResource calls the single-path overload for each path in turn.
 */
using UnityEngine;

using System;

namespace TORLATIA.Tool
{
    public class XTool
    {
        public XTool()
        {
        }

        // 정수 논리합 난수
        public static int Rand(int start, int end)
        {
            // Unity's integer Range excludes its max, so end + 1 makes end reachable: Rand(1, 6)
            // calls Range(1, 7) and yields 1 to 6.
            return UnityEngine.Random.Range(start, end + 1);
        }

        public static int Rand(int end)
        {
            // Unlike the two-argument overload, end itself is excluded here: Rand(5) yields 0 to
            // 4.
            return UnityEngine.Random.Range(0, end);
        }

        // 실수 논리합 난수
        public static float Randf(float start, float end)
        {
            return UnityEngine.Random.Range(start, end);
        }

        // 스트링을 값형 정수로 반환
        public static int Atoi(string str) {

            try
            {
                return System.Int32.Parse(str);
            }
            catch
            {
                // Any parse failure, including null, empty or "12a", yields 0, so a real 0 and a
                // bad string look alike to the caller.
                return 0;
            }
        }

        // 스트링을 값형 실수로 반환
        public static float Atof(string str) {
            try
            {
                return System.Single.Parse(str);
            }
            catch
            {
                // Same rule as Atoi: any unparsable input gives 0.0f.
                return 0.0f;
            }
        }

        // Ray 의 Distance, 방향만 맞으면 된다.
        // 예 ) 현재 위치로부터 전방 레이
        // Vector3.forward, transform
        public static float RayDistance(Vector3 direction, Transform tr)
        {
            Ray ray = new Ray(tr.position, direction);

            RaycastHit info;

            // The ray has no length limit; when nothing is hit, 0 is returned, the same value as a
            // hit at distance 0.
            if (Physics.Raycast(ray, out info))
            {
                return info.distance;
            }
            else
            {
                return 0f;
            }

        }

        // Ray 의 Distance, 방향만 맞으면 된다.
        // 예 ) 현재 위치로부터 전방 레이
        // Vector3.forward, transform.position
        public static float RayDistance(Vector3 position, Vector3 direction)
        {
            Ray ray = new Ray(position, direction);

            RaycastHit info;

            if (Physics.Raycast(ray, out info))
            {
                return info.distance;
            }
            else
            {
                return 0f;
            }

        }

        public static T getResource<T>(string path) where T : class
        {

            UnityEngine.Object prefab = Resources.Load(path);

            if (prefab == null)
            {
                // A missing asset is reported by throwing rather than by returning null.
                throw new NullReferenceException();
            }

            // Returns a new clone, not the loaded asset itself; the as cast gives null if the
            // clone is not a T.
            return UnityEngine.Object.Instantiate(prefab) as T;
        }


        public static T[] getResource<T>(String[] path) where T : class
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            T[] resources = new T[path.Length];

            for(int i=0; i< path.Length; i++)
            {
                // A missing path throws out of the loop, so no partly filled array is returned.
                resources[i] = getResource<T>(path[i]);
            }

            return resources;
        }

    } // class
} // namespace
