/*
 * After two seconds, any key press fires the Animator's play trigger; AnimationOvere destroys the
 * whole root hierarchy when called.
 */
using UnityEngine;

public class DemoTutorial : MonoBehaviour
{
    float time = 0;


    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;

        if(time > 2 && Input.anyKeyDown) { GetComponent<Animator>().SetTrigger("play"); }
    }

    public void AnimationOvere()
    {
        Destroy(transform.root.gameObject);
    }
}
