/*
 * MIL1553B.c: stand-in for MIL1553B.dll, the driver of the MIL-STD-1553B bus card.
 * The card is a device these machines lack; this file keeps each opened card's state
 * in memory and runs each channel's dual-redundant bus there, so that every call of
 * M1553BSPAPI has a real effect (see ../shared/DESIGN.md). It is not the real driver.
 * The build compiles it as libMIL1553B.dll.so into each program that loads it.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint8_t CardId; uint8_t ChanNum; uint16_t Version; } ST_DEVPARST;
typedef struct { uint8_t BusNo; uint8_t SlotNo; } ST_DEVBUSST;
typedef struct { int16_t EndOfMsg, EndOfList, MsgError; } INTERRUPT_MASK_REGISTER_STRUCT;
typedef struct { int16_t Enable; } RTC_CFG_STRUCT;
typedef struct { int16_t NoResponse, MsgError, StatusSet; } RETRY_CASE_STRUCT;
typedef struct { int16_t FirstRetry, SecondRetry; } RETRY_CHANNEL_SEL_STRUCT;
typedef struct { int16_t MsgError, StatusSet; } STOP_ON_ERR_STRUCT;
typedef struct { int16_t ServiceRequest, Busy, SubsystemFlag, TerminalFlag; } STATUS_SET_STRUCT;
typedef STATUS_SET_STRUCT RT_STATUS_WORD_STRUCT;
typedef struct { uint16_t Control, CmdWord1, CmdWord2, GapTime; } SMSG_STRUCT;
typedef struct
{
    uint32_t TimeTag;
    uint16_t BlockStatus, CmdWord1, CmdWord2, StatusWord1, StatusWord2, WordCnt;
    uint16_t Data[32];
} RMSG_STRUCT;
typedef struct { int16_t InhibitA, InhibitB; } RT_TX_MODE_STRUCT;
typedef struct { uint32_t Table[64]; } RT_Illegal_CMD_TABLE_STRUCT, MT_CMD_FILTER_TABLE_STRUCT;

typedef struct { uint16_t Id; RMSG_STRUCT Msg; } Entry;
typedef struct { Entry e[256]; int head, n; } Queue;

typedef struct
{
    SMSG_STRUCT msg[256];
    uint16_t data[256][32], status[256];
    uint8_t skip[256], fresh[256];
    RMSG_STRUCT latest[256];
    int end, running, over, retry, retryNum, lastId;
    uint32_t total;
    uint16_t statusSet;
    RETRY_CASE_STRUCT retryCase;
    RETRY_CHANNEL_SEL_STRUCT sel;
    STOP_ON_ERR_STRUCT stop;
    Queue results;
} Bc;

typedef struct
{
    uint32_t select, illegalTable[64];
    uint16_t flags[32], vector[32], bit[32];
    RT_TX_MODE_STRUCT txMode[32];
    int clearOnSync, loadOnSync, illegal, revIllegal;
    uint16_t rdata[32][32][32], tdata[32][32][32];
    uint8_t rcnt[32][32];
    uint64_t starts[2];
    Queue rx, tx;
} Rt;

typedef struct { int started; uint32_t filter[64]; Queue q; } Mt;

typedef struct
{
    int mode, timeTag, rtcOn;
    uint16_t timeout;
    uint8_t intMask, intPending, resolution;
    int64_t rtc;
    uint64_t us, rem;
    Bc bc;
    Rt rt;
    Mt mt;
} Chan;

typedef struct { uint8_t id; uintptr_t evt, evtCount; Chan ch[2]; } Card;

static Card *cards[4];

static Card *FindCard(void *h)
{
    for (int i = 0; i < 4; i++)
        if (h && cards[i] == h)
            return cards[i];
    return NULL;
}

static Chan *FindChan(void *h, uint8_t ch)
{
    Card *card = FindCard(h);
    return card && ch < 2 ? &card->ch[ch] : NULL;
}

#define CARD(fail) Card *card = FindCard(h); if (!card) return fail
#define CHAN(fail) Chan *c = FindChan(h, ch); if (!c) return fail
#define FLAG(v) ((v) != 0)

/* 状态字中的服务请求、忙、子系统、终端标志位 */
static uint16_t StatusBits(const STATUS_SET_STRUCT *p)
{
    return FLAG(p->ServiceRequest) << 8 | FLAG(p->Busy) << 3 | FLAG(p->SubsystemFlag) << 2 | FLAG(p->TerminalFlag);
}

static void Push(Queue *q, uint16_t id, const RMSG_STRUCT *m)
{
    if (q->n == 256)
    {
        q->head = (q->head + 1) % 256;
        q->n--;
    }
    Entry *x = &q->e[(q->head + q->n++) % 256];
    x->Id = id;
    x->Msg = *m;
}

static int Pop(Queue *q, uint16_t *id, RMSG_STRUCT *m)
{
    if (!q->n)
        return 0;
    Entry *x = &q->e[q->head];
    q->head = (q->head + 1) % 256;
    q->n--;
    if (id)
        *id = x->Id;
    *m = x->Msg;
    return 1;
}

static void InitBc(Chan *c)
{
    memset(&c->bc, 0, sizeof c->bc);
    c->bc.end = -1;
    c->bc.retryNum = 1;
}

static void InitRt(Chan *c)
{
    memset(&c->rt, 0, sizeof c->rt);
}

static void InitMt(Chan *c)
{
    memset(&c->mt, 0, sizeof c->mt);
    memset(c->mt.filter, 0xFF, sizeof c->mt.filter);
}

static void PowerOn(Chan *c)
{
    memset(c, 0, sizeof *c);
    c->timeout = 14;
    c->rtcOn = 1;
    c->resolution = 1;
    InitBc(c);
    InitRt(c);
    InitMt(c);
}

/* 总线时间前进 us 微秒；时钟使能时按分辨率计数 */
static void Advance(Chan *c, uint32_t us)
{
    uint8_t res = c->resolution ? c->resolution : 1;
    c->us += us;
    if (!c->rtcOn)
        return;
    c->rem += us;
    c->rtc += c->rem / res;
    c->rem %= res;
}

/* 命令字所带数据字数：方式码 16-31 带一个数据字 */
static int WordCount(uint16_t cmd)
{
    int sa = cmd >> 5 & 31;
    if (sa == 0 || sa == 31)
        return (cmd & 31) >= 16;
    return (cmd & 31) ? (cmd & 31) : 32;
}

static int Hears(Chan *c, int a, int bus)
{
    return (c->mode & 2) && a < 31 && (c->rt.select >> a & 1) && !(bus ? c->rt.txMode[a].InhibitB : c->rt.txMode[a].InhibitA);
}

static int Answers(Chan *c, int a, int bus)
{
    return Hears(c, a, bus) && c->timeout >= 8;
}

static int Illegal(Chan *c, uint16_t cmd)
{
    return c->rt.illegal && (c->rt.illegalTable[(cmd >> 11) * 2 + (cmd >> 10 & 1)] >> (cmd >> 5 & 31) & 1);
}

static uint16_t Status(Chan *c, uint16_t cmd)
{
    return (cmd & 0xF800) | c->rt.flags[cmd >> 11] | (Illegal(c, cmd) ? 0x0400 : 0);
}

/* 一次传输：BC 的一条消息在 bus 上走一遍，RT 和 MT 随之记录 */
static RMSG_STRUCT Transfer(Chan *c, uint16_t id, int bus)
{
    SMSG_STRUCT *s = &c->bc.msg[id];
    RMSG_STRUCT r;
    uint16_t cmd = s->CmdWord1, *sw = &r.StatusWord1;
    int rtrt = s->Control >> 1 & 1, a = cmd >> 11, sa = cmd >> 5 & 31, mc = sa == 0 || sa == 31;
    int n = WordCount(cmd), words = 1 + rtrt, rx = 0, tx = 0, answered = 0, taken = 0;
    uint64_t start = c->us;
    memset(&r, 0, sizeof r);
    r.TimeTag = c->timeTag ? (uint32_t)c->rtc : 0;
    r.BlockStatus = 0x8000 | (bus ? 0x2000 : 0);
    r.CmdWord1 = cmd;
    if (rtrt || (cmd & 0x0400 && a != 31))
    {
        /* 一个 RT 发送 */
        uint16_t t = rtrt ? s->CmdWord2 : cmd;
        int ta = t >> 11, tsa = t >> 5 & 31;
        r.CmdWord2 = rtrt ? t : 0;
        n = 0;
        if (!Answers(c, ta, bus))
        {
            r.BlockStatus |= 0x1400;
            goto done;
        }
        r.StatusWord1 = Status(c, t);
        sw = &r.StatusWord2;
        words++;
        answered = tx = 1;
        taken = !rtrt && !(r.StatusWord1 & 0x0400);
        if (r.StatusWord1 & 0x0400)
            goto done;
        n = WordCount(t);
        if (tsa == 0 || tsa == 31)
            r.Data[0] = (t & 31) == 16 ? c->rt.vector[ta] : (t & 31) == 19 ? c->rt.bit[ta] : 0;
        else
            memcpy(r.Data, c->rt.tdata[ta][tsa], n * 2);
    }
    else if (cmd & 0x0400)
        n = 0;
    else
        memcpy(r.Data, c->bc.data[id], n * 2);
    r.WordCnt = n;
    words += n;
    if (rtrt || !(cmd & 0x0400) || a == 31)
    {
        /* 接收方：广播时每个选中的 RT 都收，且不回答 */
        int heard = 0;
        for (int x = a == 31 ? 0 : a; x < 31 && (a == 31 || x == a); x++)
        {
            if (!(a == 31 ? Hears(c, x, bus) : Answers(c, x, bus)))
                continue;
            int bad = Illegal(c, cmd);
            heard = 1;
            if (a != 31)
            {
                *sw = Status(c, cmd);
                words++;
                answered = 1;
            }
            taken |= !bad;
            if (!bad || c->rt.revIllegal)
            {
                if (!mc)
                {
                    c->rt.rcnt[x][sa] = n;
                    memcpy(c->rt.rdata[x][sa], r.Data, n * 2);
                }
                rx = 1;
            }
        }
        if (a != 31 && !heard)
            r.BlockStatus |= 0x1400;
    }
done:
    Advance(c, words * 20 + s->GapTime);
    if (taken && mc && (((cmd & 31) == 1 && c->rt.clearOnSync) || ((cmd & 31) == 17 && c->rt.loadOnSync)))
    {
        /* 同步方式码：清零或装入时钟 */
        c->rtc = (cmd & 31) == 17 ? r.Data[0] : 0;
        c->rem = 0;
    }
    if ((r.StatusWord1 | r.StatusWord2) & 0x0400)
        r.BlockStatus |= 0x1000;
    if ((r.StatusWord1 | r.StatusWord2) & c->bc.statusSet)
        r.BlockStatus |= 0x0200;
    if (answered)
    {
        c->rt.starts[0] = c->rt.starts[1];
        c->rt.starts[1] = start;
    }
    if (rx)
        Push(&c->rt.rx, id, &r);
    if (tx)
        Push(&c->rt.tx, id, &r);
    if ((c->mode & 4) && c->mt.started && (c->mt.filter[a * 2 + (cmd >> 10 & 1)] >> sa & 1))
        Push(&c->mt.q, id, &r);
    return r;
}

/* 失败且其情形打开：无响应、消息错误、状态置位 */
static int Fails(const RMSG_STRUCT *r, int noResponse, int msgError, int statusSet)
{
    uint16_t bs = r->BlockStatus;
    return (noResponse && (bs & 0x0400)) || (msgError && (bs & 0x1400) == 0x1000) || (statusSet && (bs & 0x0200));
}

static void RunList(Chan *c)
{
    Bc *b = &c->bc;
    for (int id = 0; id <= b->end && b->running; id++)
    {
        if (b->skip[id])
            continue;
        int bus = b->msg[id].Control & 1, k = 0;
        RMSG_STRUCT r = Transfer(c, id, bus);
        while (b->retry && k < b->retryNum && Fails(&r, b->retryCase.NoResponse, b->retryCase.MsgError, b->retryCase.StatusSet))
        {
            r = Transfer(c, id, bus ^ FLAG(k ? b->sel.SecondRetry : b->sel.FirstRetry));
            k++;
        }
        if (k)
            r.BlockStatus |= 0x0100;
        Push(&b->results, id, &r);
        b->total++;
        b->latest[id] = r;
        b->fresh[id] = 1;
        b->status[id] = r.BlockStatus;
        b->lastId = id;
        c->intPending |= c->intMask & (0x01 | (r.BlockStatus & 0x1000 ? 0x04 : 0));
        if (Fails(&r, b->stop.MsgError, b->stop.MsgError, b->stop.StatusSet))
            b->running = 0;
    }
    b->over = 1;
    c->intPending |= c->intMask & 0x02;
}

/* ---------- 公共函数 ---------- */

int M1553_Open(void **hDevice, uint8_t CardId)
{
    if (CardId > 3)
        return 0;
    free(cards[CardId]);
    Card *card = cards[CardId] = calloc(1, sizeof(Card));
    card->id = CardId;
    PowerOn(&card->ch[0]);
    PowerOn(&card->ch[1]);
    *hDevice = card;
    return 1;
}

int M1553_Close(void *h)
{
    CARD(0);
    cards[card->id] = NULL;
    free(card);
    return 1;
}

int M1553_Reset(void *h)
{
    CARD(0);
    PowerOn(&card->ch[0]);
    PowerOn(&card->ch[1]);
    return 1;
}

int M1553_GetDevParInfo(void *h, ST_DEVPARST *p)
{
    CARD(0);
    p->CardId = card->id;
    p->ChanNum = 2;
    p->Version = 0x0100;
    return 1;
}

int M1553_GetDevBusInfo(void *h, ST_DEVBUSST *p)
{
    CARD(0);
    p->BusNo = 0;
    p->SlotNo = card->id;
    return 1;
}

int M1553_CreateIntEvt(void *h, uintptr_t *phEvt)
{
    CARD(0);
    *phEvt = card->evt = ++card->evtCount;
    return 1;
}

uint32_t M1553_WaitIntEvt(void *h, uintptr_t evt)
{
    CARD(0);
    if (!evt || evt != card->evt)
        return 0;
    uint32_t v = card->ch[0].intPending | card->ch[1].intPending << 8;
    card->ch[0].intPending = card->ch[1].intPending = 0;
    return v;
}

int M1553_CloseIntEvt(void *h, uintptr_t evt)
{
    CARD(0);
    if (!evt || evt != card->evt)
        return 0;
    card->evt = 0;
    return 1;
}

int M1553_AddTimeTag(void *h, uint8_t ch, int16_t Enable)
{
    CHAN(0);
    c->timeTag = FLAG(Enable);
    return 1;
}

int M1553_SetResponseTimeout(void *h, uint8_t ch, uint16_t TimeOut)
{
    CHAN(0);
    c->timeout = TimeOut;
    return 1;
}

void M1553_SetIntMaskReg(void *h, uint8_t ch, INTERRUPT_MASK_REGISTER_STRUCT *r)
{
    CHAN();
    c->intMask = FLAG(r->EndOfMsg) | FLAG(r->EndOfList) << 1 | FLAG(r->MsgError) << 2;
}

int M1553_RTC_Cfg(void *h, uint8_t ch, RTC_CFG_STRUCT *p)
{
    CHAN(0);
    c->rtcOn = FLAG(p->Enable);
    return 1;
}

int M1553_Set_RTC_Resolution(void *h, uint8_t ch, uint8_t Resolution)
{
    CHAN(0);
    c->resolution = Resolution;
    return 1;
}

int64_t M1553_Get_RTC_Time(void *h, uint8_t ch)
{
    CHAN(0);
    return c->rtc;
}

void M1553_Set_RTC_Time(void *h, uint8_t ch, int64_t Time)
{
    CHAN();
    c->rtc = Time;
    c->rem = 0;
}

int M1553_WorkMode(void *h, uint8_t ch, uint8_t ModeSel)
{
    CHAN(0);
    c->mode = ModeSel & 7;
    return 1;
}

/* ---------- BC ---------- */

int BC_Init(void *h, uint8_t ch)
{
    CHAN(0);
    InitBc(c);
    return 1;
}

int BC_Retry(void *h, uint8_t ch, int16_t Enable)
{
    CHAN(0);
    c->bc.retry = FLAG(Enable);
    return 1;
}

void BC_SetRetryNum(void *h, uint8_t ch, uint8_t Num)
{
    CHAN();
    c->bc.retryNum = Num;
}

int BC_SetRetryCase(void *h, uint8_t ch, RETRY_CASE_STRUCT *p)
{
    CHAN(0);
    c->bc.retryCase = *p;
    return 1;
}

int BC_RetryChanSel(void *h, uint8_t ch, RETRY_CHANNEL_SEL_STRUCT *p)
{
    CHAN(0);
    c->bc.sel = *p;
    return 1;
}

int BC_StopOnError(void *h, uint8_t ch, STOP_ON_ERR_STRUCT *p)
{
    CHAN(0);
    c->bc.stop = *p;
    return 1;
}

int BC_OnStatusSet(void *h, uint8_t ch, STATUS_SET_STRUCT *p)
{
    CHAN(0);
    c->bc.statusSet = StatusBits(p);
    return 1;
}

int BC_WriteMsg(void *h, uint8_t ch, uint16_t MsgId, SMSG_STRUCT *p)
{
    CHAN(0);
    if (MsgId > 255)
        return 0;
    c->bc.msg[MsgId] = *p;
    return 1;
}

int BC_AddEndOfListFlag(void *h, uint8_t ch, uint16_t MsgId)
{
    CHAN(0);
    if (MsgId > 255)
        return 0;
    c->bc.end = MsgId;
    return 1;
}

int BC_MsgRunCtl(void *h, uint8_t ch, uint16_t MsgId, int16_t Run)
{
    CHAN(0);
    if (MsgId > 255)
        return 0;
    c->bc.skip[MsgId] = !Run;
    return 1;
}

uint32_t BC_GetMsgInfo(void *h, uint8_t ch, uint16_t MsgId, SMSG_STRUCT *p)
{
    CHAN(0);
    if (MsgId > 255)
        return 0;
    *p = c->bc.msg[MsgId];
    return c->bc.status[MsgId];
}

int BC_WriteDataBlock(void *h, uint8_t ch, uint16_t MsgId, uint8_t WordCnt, uint16_t *DataBuf)
{
    CHAN(0);
    if (MsgId > 255)
        return 0;
    memcpy(c->bc.data[MsgId], DataBuf, (WordCnt < 32 ? WordCnt : 32) * 2);
    return 1;
}

int BC_Start(void *h, uint8_t ch)
{
    CHAN(0);
    if (!(c->mode & 1) || c->bc.end < 0)
        return 0;
    c->bc.running = 1;
    c->bc.over = 0;
    RunList(c);
    return 1;
}

void BC_Stop(void *h, uint8_t ch)
{
    CHAN();
    c->bc.running = 0;
}

void BC_GetLastMsgId(void *h, uint8_t ch, uint16_t *MsgId)
{
    CHAN();
    *MsgId = c->bc.lastId;
}

int BC_IsMSGOver(void *h, uint8_t ch)
{
    CHAN(0);
    return c->bc.over;
}

uint16_t BC_GetMsgNum_Newly(void *h, uint8_t ch)
{
    CHAN(0);
    return c->bc.results.n;
}

uint32_t BC_GetMsgCnt_Total(void *h, uint8_t ch)
{
    CHAN(0);
    return c->bc.total;
}

void BC_ReadNextMsg(void *h, uint8_t ch, uint16_t *MsgId, RMSG_STRUCT *p)
{
    CHAN();
    Pop(&c->bc.results, MsgId, p);
}

void BC_ReadLastMsg(void *h, uint8_t ch, uint16_t *MsgId, RMSG_STRUCT *p)
{
    CHAN();
    *MsgId = c->bc.lastId;
    *p = c->bc.latest[c->bc.lastId];
}

int BC_GetMsg_Refresh(void *h, uint8_t ch, uint16_t *MsgId, RMSG_STRUCT *p)
{
    CHAN(0);
    if (*MsgId > 255)
        return 0;
    int fresh = c->bc.fresh[*MsgId];
    *p = c->bc.latest[*MsgId];
    c->bc.fresh[*MsgId] = 0;
    return fresh;
}

int BC_IsRunning(void *h, uint8_t ch)
{
    CHAN(0);
    return c->bc.running;
}

/* ---------- RT ---------- */

int RT_Init(void *h, uint8_t ch)
{
    CHAN(0);
    InitRt(c);
    return 1;
}

void RT_TxMode(void *h, uint8_t ch, uint8_t RTAddr, RT_TX_MODE_STRUCT *p)
{
    CHAN();
    if (RTAddr < 32)
        c->rt.txMode[RTAddr] = *p;
}

int RT_Select(void *h, uint8_t ch, uint32_t RTEnable)
{
    CHAN(0);
    c->rt.select = RTEnable;
    return 1;
}

void RT_ClearTTagOnSync(void *h, uint8_t ch, int16_t Enable)
{
    CHAN();
    c->rt.clearOnSync = FLAG(Enable);
}

void RT_LoadTTagOnSync(void *h, uint8_t ch, int16_t Enable)
{
    CHAN();
    c->rt.loadOnSync = FLAG(Enable);
}

int RT_Status_Set(void *h, uint8_t ch, uint8_t RTAddr, RT_STATUS_WORD_STRUCT *p)
{
    CHAN(0);
    if (RTAddr > 31)
        return 0;
    c->rt.flags[RTAddr] = StatusBits(p);
    return 1;
}

int RT_IllegalCmd(void *h, uint8_t ch, int16_t Enable)
{
    CHAN(0);
    c->rt.illegal = FLAG(Enable);
    return 1;
}

int RT_RevIllegalData(void *h, uint8_t ch, int16_t Enable)
{
    CHAN(0);
    c->rt.revIllegal = FLAG(Enable);
    return 1;
}

int RT_SetIllegalCmdTable(void *h, uint8_t ch, RT_Illegal_CMD_TABLE_STRUCT *p)
{
    CHAN(0);
    memcpy(c->rt.illegalTable, p->Table, sizeof p->Table);
    return 1;
}

void RT_SetVectorWord(void *h, uint8_t ch, uint8_t RTAddr, uint16_t VectorWord)
{
    CHAN();
    if (RTAddr < 32)
        c->rt.vector[RTAddr] = VectorWord;
}

void RT_GetVectorWord(void *h, uint8_t ch, uint8_t RTAddr, uint16_t *VectorWord)
{
    CHAN();
    if (RTAddr < 32)
        *VectorWord = c->rt.vector[RTAddr];
}

void RT_SetBITWord(void *h, uint8_t ch, uint8_t RTAddr, uint16_t BITWord)
{
    CHAN();
    if (RTAddr < 32)
        c->rt.bit[RTAddr] = BITWord;
}

int RT_SendMSG(void *h, uint8_t ch, uint8_t RTAddr, uint8_t SubAddr, uint16_t MsgLen, uint16_t *Msg)
{
    CHAN(0);
    if (RTAddr > 31 || SubAddr > 31)
        return 0;
    memset(c->rt.tdata[RTAddr][SubAddr], 0, 64);
    memcpy(c->rt.tdata[RTAddr][SubAddr], Msg, (MsgLen < 32 ? MsgLen : 32) * 2);
    return 1;
}

uint16_t RT_GetMsgNum_Rx_Newly(void *h, uint8_t ch)
{
    CHAN(0);
    return c->rt.rx.n;
}

uint16_t RT_GetMsgNum_Tx_Newly(void *h, uint8_t ch)
{
    CHAN(0);
    return c->rt.tx.n;
}

int RT_ReadMSG_Rx(void *h, uint8_t ch, RMSG_STRUCT *p)
{
    CHAN(0);
    return Pop(&c->rt.rx, NULL, p);
}

int RT_ReadMSG_Tx(void *h, uint8_t ch, RMSG_STRUCT *p)
{
    CHAN(0);
    return Pop(&c->rt.tx, NULL, p);
}

void RT_Get_Newly_RData(void *h, uint8_t ch, uint8_t RTAddr, uint8_t SubAddr, uint8_t *WordCnt, uint16_t *DataBuf)
{
    CHAN();
    if (RTAddr > 31 || SubAddr > 31)
        return;
    *WordCnt = c->rt.rcnt[RTAddr][SubAddr];
    memcpy(DataBuf, c->rt.rdata[RTAddr][SubAddr], *WordCnt * 2);
}

uint32_t RT_Get_Delta_Time(void *h, uint8_t ch)
{
    CHAN(0);
    return (uint32_t)(c->rt.starts[1] - c->rt.starts[0]);
}

/* ---------- MT ---------- */

int16_t MT_Init(void *h, uint8_t ch)
{
    CHAN(0);
    InitMt(c);
    return 1;
}

void MT_SetCmdFilterTable(void *h, uint8_t ch, MT_CMD_FILTER_TABLE_STRUCT *p)
{
    CHAN();
    memcpy(c->mt.filter, p->Table, sizeof p->Table);
}

uint32_t MT_GetMsgNum_Newly(void *h, uint8_t ch)
{
    CHAN(0);
    return c->mt.q.n;
}

int MT_ReadMSG(void *h, uint8_t ch, RMSG_STRUCT *p)
{
    CHAN(0);
    return Pop(&c->mt.q, NULL, p);
}

uint32_t MT_Start(void *h, uint8_t ch, int16_t Enable)
{
    CHAN(0);
    c->mt.started = FLAG(Enable);
    return 1;
}
