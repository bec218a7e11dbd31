/*
 * Shows a slide-in tip whenever the count of item 11003 has risen since the previous refresh. The
 * tip names the cheapest exchange item the player cannot yet afford and fills a slider toward its
 * cost. refresh compares the count with lastTicketNum and returns true only on a rise. On a rise
 * it slides the panel in, and when that tween ends yieldProc fills the slider frame by frame. It
 * then either starts the guide pulse or slides the panel back out. closeGuide ends the guide
 * state, refreshes the main page and reports the next guide step to the server.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExchangeTipsMgr : MonoBehaviour
{
    public Text textTips;
    public Image icon;
    /// <summary>
    /// Item count seen at the previous refresh; -1 means refresh has not run yet, so the first call
    /// only records the count and shows nothing.
    /// </summary>
    private int lastTicketNum = -1;
    public Slider proc;
    /// <summary>
    /// Slider target computed in refresh and approached step by step in yieldProc.
    /// </summary>
    private float procValue;
    public Button btnClick;

    public GameObject guideheidi;
    public GameObject guideblock;
    public GameObject guide;
    public MainPage mainPage;

    /// <summary>
    /// Looping scale pulse started by yieldProc in the guide step; refresh and closeGuide kill it.
    /// </summary>
    private Sequence sequenceIdleGuide;
    public bool refresh()
    {
        guideheidi.SetActive( false );
        guideblock.SetActive( false );
        guide.SetActive( false );

        btnClick.onClick.RemoveAllListeners();
        btnClick.onClick.AddListener( onBtnClick );

        // Stops any fill still running from an earlier refresh and the guide pulse, so a new call
        // always restarts from an empty slider.
        StopAllCoroutines();
        if( sequenceIdleGuide != null )
        {
            sequenceIdleGuide.Kill();
        }
        proc.value = 0;
        int count = GameInfo.Stuff.itemManager.GetItemCount( 11003 );
        // The panel is activated and parked at x -450 before the checks below, so it is active off
        // to the side even when refresh returns false.
        gameObject.SetActive( true );
        transform.localPosition = new Vector3( -450, 0, 0 );

        //三种有用的情况显示
        //当前可兑奖数量大于已有数量
        if( count == lastTicketNum )
        {
            return false;
        }
        //登录后第一次
        if( lastTicketNum == -1 )
        {
            lastTicketNum = count;
            return false;
        }

        //数量已减少（兑奖）
        if( lastTicketNum > count )
        {
            lastTicketNum = count;
            return false;
        }

        // When the role's step equals the guide table size, the block stays up until yieldProc
        // shows the guide or closeGuide runs.
        if( GameInfo.Stuff.roleData.step == StaticData.Stuff.GuideStepTable.Count )
        {
            guideblock.SetActive( true );
        }

        lastTicketNum = count;


        ExchangeItemsRow exchangItem = null;
        int itemTotal = StaticData.Stuff.ExchangeItemsTable.RowList.Count;

        List<ExchangeItemsRow> itemLst = new List<ExchangeItemsRow>();
        for( int i = 0; i < itemTotal; i++ )
        {
            itemLst.Add( StaticData.Stuff.ExchangeItemsTable.RowList[i] );
        }
        sortLst( ref itemLst );
        // With costs ascending, picks the first item whose cost exceeds the count; e.g. costs 10,
        // 50, 100 and count 30 selects the 50 item. If the count reaches every cost, the costliest
        // item is used.
        for( int i = 0; i < itemTotal; i++ )
        {
            if( count < itemLst[i].sub[0].num )
            {
                exchangItem = itemLst[i];
                break;
            }
        }
        if( exchangItem == null )
        {
            exchangItem = itemLst[itemTotal - 1];
        }

        textTips.text = Localization.Format( "PI_MAIN_SCHEDULE_1", exchangItem.name[Localization.mLanguageIndex] );


        if( !string.IsNullOrEmpty( exchangItem.localIcon ) )
        {
            icon.gameObject.SetActive( true );
            icon.sprite = ResLoader.Instance.loadSprite( "", exchangItem.localIcon );
        }
        else if( !string.IsNullOrEmpty( exchangItem.netIcon ) )
        {
            icon.gameObject.SetActive( true );

            NetImgLoaderTask task = new NetImgLoaderTask( exchangItem.netIcon, loadImgBk );

            GameMain.Ins.RunTask( task );
        }


        // Maps the owned/cost ratio so the first 20% fills 70% of the bar and the rest rises
        // slowly: 10 of 50 gives 0.2 * 3.5 = 0.7, 30 of 50 gives 0.7 + 0.4 / 3.75 ≈ 0.807, and
        // exactly the cost gives ≈ 0.913.
        if( ( ( float )count / exchangItem.sub[0].num ) <= 0.2f )
        {
            procValue = ( ( float )count / exchangItem.sub[0].num ) * 3.5f;
        }
        else
        {
            procValue = 0.7f + ( ( ( float )count / exchangItem.sub[0].num ) - 0.2f ) / 3.75f;
        }
        procValue = Mathf.Min( procValue, 1f ); // 已超过最贵商品时满格，否则填充循环不会结束

        Sequence seq = DOTween.Sequence();
        // The fill coroutine starts only after the 0.3 second slide-in to x -2 finishes.
        seq.Append( transform.DOLocalMove( new Vector3( -2, 0, 0 ), 0.3f ).OnComplete( () =>
        {
            StartCoroutine( yieldProc() );

        } ) );
        seq.SetEase( Ease.InCubic );
        seq.Play();

        return true;
    }

    private void sortLst( ref List<ExchangeItemsRow> lst )
    {
        // Orders by first cost ascending; items with equal cost may end up in any order because
        // List.Sort is not stable.
        lst.Sort( ( x, y ) =>
          {
              if( x.sub[0].num < y.sub[0].num )
              {
                  return -1;
              }
              else
              {
                  if( x.sub[0].num == y.sub[0].num )
                  {
                      return 0;
                  }
                  return 1;
              }
          } );
    }
    private void loadImgBk( object obj )
    {
        var texture = ( Sprite )obj;
        icon.sprite = texture;
    }
    private IEnumerator yieldProc()
    {
        // Grows 0.02 per frame, so a 0.7 target takes 35 frames and can overshoot the target by
        // less than one step.
        while( proc.value < procValue )
        {
            proc.value += 0.02f;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds( 0.1f );

        // In the guide step the panel stays and pulses between 1.1 and 1.01 scale without end,
        // then after 1.5 seconds shows the guide and hides the block. Otherwise it waits 3 seconds
        // and slides out, deactivating itself.
        if( GameInfo.Stuff.roleData.step == StaticData.Stuff.GuideStepTable.Count )
        {
            guideheidi.SetActive( true );
            sequenceIdleGuide = DOTween.Sequence();
            sequenceIdleGuide.Append( this.transform.DOScale( new Vector3( 1.1f, 1.1f, 1 ), 0.3f ) );
            sequenceIdleGuide.Append( this.transform.DOScale( new Vector3( 1.01f, 1.01f, 1 ), 0.3f ) );
            sequenceIdleGuide.SetLoops( -1, LoopType.Yoyo );
            sequenceIdleGuide.Play();

            yield return new WaitForSeconds( 1.5f );
            guide.SetActive( true );
            guideblock.SetActive( false );
        }
        else
        {
            yield return new WaitForSeconds( 3.0f );
            Sequence seq = DOTween.Sequence();
            seq.Append( this.transform.DOLocalMove( new Vector3( -450, 0, 0 ), 0.3f ).OnComplete( () =>
                {
                    gameObject.SetActive( false );
                } ) );
            seq.SetEase( Ease.InCubic );
            seq.Play();
        }
    }

    private void onBtnClick()
    {
        UIEngine.Stuff.Forward<StorePage>();
    }

    /// <summary>
    /// Ends the guide by hiding its objects, stopping the pulse, sliding the panel out and
    /// refreshing the main page. It then reports step + 1 to the server with a request that must
    /// succeed.
    /// </summary>
    public async void closeGuide()
    {
        guideheidi.SetActive( false );
        guideblock.SetActive( false );
        guide.SetActive( false );
        sequenceIdleGuide.Kill();

        Sequence seq = DOTween.Sequence();
        seq.Append( this.transform.DOLocalMove( new Vector3( -450, 0, 0 ), 0.3f ).OnComplete( () =>
        {
            gameObject.SetActive( false );
        } ) );
        seq.SetEase( Ease.InCubic );
        seq.Play();

        mainPage.OnNavigatedTo();
        var Params = new Dictionary<string, string>();
        Params[ "step" ] = ( GameInfo.Stuff.roleData.step + 1 ).ToString();
        await NetworkManager.Stuff.RequestMustSuccessAsync<int>( RequestCode.GuideGo, Params );
    }
}
