/*
 * Runs the preload screen. It gets the preloadable objects from GameManager, clears the
 * DragonBones armature cache and runs a coroutine. The first pass activates each object, lets its
 * PreloadInterface load assets, and disables its Entity, physics, shooting and sound so it cannot
 * act. The second pass plays a set of animator states on each object, then deactivates and
 * destroys it and advances the loading bar. When it finishes, it calls StartGame on the main
 * camera's PreloaderFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreloadManager : MonoBehaviour
{
    public List<GameObject> PreloadObjects;

    void Awake()
    {

    }

    void Start()
    {

        PreloadObjects = GameManager.Instance.ListAllPreloadables();

        DragonBonesFactory.Instance.ClearArmatureCache();
        StartCoroutine(loadRoutine());
    }

    IEnumerator loadRoutine()
    {
        Trace.Log("PRELOAD START ");
        // Keeps code that checks GameStarted idle while loading, such as power-up pickups.
        GameManager.Instance.GameStarted = false;
        List<string> spriteList = new List<string>();
        foreach (GameObject g in PreloadObjects)
        {
            // Null entries are skipped in both passes but still count in PreloadObjects.Count, so
            // the bar can stop short of full.
            if (g == null) continue;
            // Moves each object to (0, -5) before activating it.
            g.transform.position = new Vector3(0, -5);
            g.SetActive(true);
            
            PreloadInterface preloader = g.GetComponent<PreloadInterface>();
            if (preloader != null)
            {
                Trace.Log("Preload " + preloader.name);
                preloader.LoadAssetsFromBehaviours();
            }

            Entity e = g.GetComponent<Entity>();
            if(e != null)
            {
                e.IsPreloader = true;
                e.enabled = false;
            }

            CollisionControl2D c = g.GetComponent<CollisionControl2D>();
            if(c != null)
            {
                c.setUseGravity(false);
                c.setVelocityX(0);
                c.setVelocityY(0);
                c.enabled = false;
            }

            ShootBase s = g.GetComponent<ShootBase>();
            if(s != null)
            { s.enabled = false; }

            AudioSource[] sources = g.GetComponentsInChildren<AudioSource>();
            foreach(AudioSource a in sources)
            {
                a.mute = true;
            }

            if(preloader != null)
            {
                foreach (string s2 in preloader.PreloadSprites)
                {
                    spriteList.Add(s2);
                }
            }
        }

        GameObject bar = GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Bar").gameObject;
        GameObject text = GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject;

        GOMacros.SetScale(bar,0,1,1);

        int preloadNum = 0;

        foreach (GameObject g in PreloadObjects)
        {
            if (g == null) continue;

            Animator[] animators = g.GetComponentsInChildren<Animator>();

            foreach (Animator anim in animators)
            {
                // At speed 20, with a 0.02 s wait between states, each animator takes about 0.12 s
                // of waiting to go through its seven states.
                anim.speed = 20;
                anim.Play("Walk");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Wall");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Grab");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Shoot");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Hit");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Jump");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Death");
            }

            g.SetActive(false);
            // Each object is destroyed 0.16 s later, the same delay as the final wait below.
            GameObject.Destroy(g, 0.16f);
            preloadNum++;

            GOMacros.SetScale(bar, (float)preloadNum / (float)PreloadObjects.Count, 1, 1);
        }

        // Sets the bar to full even when null entries kept the progress short. For example, with
        // 10 objects of which 2 are null, the loop stops at 0.8.
        GOMacros.SetScale(bar, 1, 1, 1);
        yield return new WaitForSeconds(0.16f);
        Trace.Log("PRELOAD END");

        GameObject.Find("Main Camera").GetComponent<PreloaderFinished>().StartGame();
    }
}
