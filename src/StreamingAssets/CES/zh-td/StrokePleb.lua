-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "這幅畫我以前見過。", "這不是旁邊那幅的複製品嗎？" })
  addCriteria("score.colorComplexity < 0.02", { "有點單調，不是嗎？", "它需要一些色彩。" })
end

bidDialogue = { "我喜歡！你願意接受我的出價嗎？", "掛在我家走廊裡一定很氣派。" }

function onEvaluatePainting(score, res)
  return res
end
